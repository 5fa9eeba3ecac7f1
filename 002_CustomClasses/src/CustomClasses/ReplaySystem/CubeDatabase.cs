/*
 * Writes and reads a table of per-cube stats stored in a replay. Serialize takes the used cube
 * IDs, drops blacklisted ones and writes a 16-bit count, then one record per cube with stats
 * pulled from the catalog. Deserialize rebuilds db from that layout. Both TryGet overloads return
 * false until Deserialize has run. SaveData.Serialize and Deserialize must stay field-for-field
 * mirrors.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// Stores loaded cube data to be dumped into the replay
    /// </summary>
    class CubeDatabase
    {
        /// <summary>
        /// Stays null until Deserialize runs, which is the case both overloads check for.
        /// </summary>
        internal Dictionary<uint, SaveData> db;

        internal bool TryGetDataForCube(uint cubeId, out SaveData cubeSaveData)
        {
            if (db == null)
            {
                cubeSaveData = null;
                return false;
            }

            return db.TryGetValue(cubeId, out cubeSaveData);
        }

        internal bool TryGetDataForCube(CubeTypeID cubeId, out SaveData cubeSaveData)
        {
            if (db == null)
            {
                cubeSaveData = null;
                return false;
            }

            return db.TryGetValue((uint)cubeId, out cubeSaveData);
        }

        internal void Serialize(BinaryWriter writer, UsedCubesList usedCubes, ICubeCatalog cubeCatalog)
        {
            var filteredCubes = usedCubes.usedCubeIdsList.Where(x => !IsBlacklisted(x)).ToList();
            // The count is stored in 16 bits, so it can hold values from 0 to 65,535.
            writer.Write((ushort)filteredCubes.Count);

            foreach (var cubeId in filteredCubes)
            {
                var cubeData = cubeCatalog.CubeTypeDataOf((CubeTypeID)cubeId);

                // Health and shields are truncated to int here and then written in 24 bits.
                var save = new SaveData(cubeId, (int)cubeData.cubeData.health, (int)cubeData.cubeData.shields, cubeData.cubeData.healRate);
                save.Serialize(writer);
            }
        }

        internal void Deserialize(BinaryReader reader)
        {
            db = new Dictionary<uint, SaveData>();
            int cubeDatabaseCount = reader.ReadUInt16();

            for (int i = 0; i < cubeDatabaseCount; i++)
            {
                var save = new SaveData();
                save.Deserialize(reader);

                // When a cube ID repeats, the first record is kept and later ones are still read,
                // so the stream stays aligned.
                if (!db.ContainsKey(save.cubeId))
                {
                    db[save.cubeId] = save;
                }
            }
        }

        internal bool IsBlacklisted(uint cubeId)
        {
            // (Icy) Totem, InfernoCube Body13, InfernoCube Body13 Step 1 L
            if (cubeId == 606866102U || cubeId == 3950293873U || cubeId == 3951497291U)
            {
                // Listed cubes are left out of the written table, so lookups for them return false
                // during playback.
                return true;
            }

            return false;
        }

        internal class SaveData
        {
            public uint cubeId;
            public int health;
            public int shields;
            public float healRate;

            public SaveData() { }
            public SaveData(uint cubeId, int health, int shields, float healRate) : this()
            {
                this.cubeId = cubeId;
                this.health = health;
                this.shields = shields;
                this.healRate = healRate;
            }

            internal void Serialize(BinaryWriter writer)
            {
                // The cube ID and heal rate take four bytes each, and the order is cubeId, health,
                // shields, healRate.
                writer.Write(cubeId);
                int24Serializer.WriteInt24(writer, health);
                int24Serializer.WriteInt24(writer, shields);
                writer.Write(healRate);
            }

            internal void Deserialize(BinaryReader reader)
            {
                cubeId = reader.ReadUInt32();
                health = int24Serializer.ReadInt24(reader);
                shields = int24Serializer.ReadInt24(reader);
                healRate = reader.ReadSingle();
            }
        }
    }
}
