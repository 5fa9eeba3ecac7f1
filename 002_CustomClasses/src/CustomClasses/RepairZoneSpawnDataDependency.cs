/*
 * Defines the RepairZoneSpawn record and decodes the spawn message into an array of them, followed
 * by the damage interruption time. The reader takes fields strictly in order, so the layout below
 * must match the sender byte for byte.
 */
using CustomClasses.ReadWrite;
using UnityEngine;

namespace CustomClasses
{
    internal class RepairZoneSpawn
    {
        public ushort id;
        public string prefabName;
        public float radius;
        public Vector3 position;
        public int team;

        public RepairZoneSpawn(ushort id, string prefabName, float radius, Vector3 position, int team)
        {
            this.id = id;
            this.prefabName = prefabName;
            this.radius = radius;
            this.position = position;
            this.team = team;
        }

        public RepairZoneSpawn() {}
    }

    internal sealed class RepairZoneSpawnDataDependency : NetworkEvents.NetworkDependency
    {
        public float damageInterruptionTime { get; private set; }
        public RepairZoneSpawn[] repairZones;

        public RepairZoneSpawnDataDependency(byte[] data) : base(data)
        {
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                // A uint16 count allows 0 to 65535 zones; with 0 the array is empty and only the
                // trailing time is read.
                int repairZonesLen = reader.ReadUInt16();
                repairZones = new RepairZoneSpawn[repairZonesLen];
                for (int i = 0; i < repairZonesLen; i++)
                {
                    RepairZoneSpawn zone = new RepairZoneSpawn();
                    zone.id = reader.ReadUInt16();
                    zone.prefabName = reader.ReadStringByteLength();
                    // An empty or missing name falls back to the default prefab name.
                    if (string.IsNullOrEmpty(zone.prefabName))
                    {
                        // Backwards compatibility for pre-update which didn't include prefab name
                        zone.prefabName = "RepairZone";
                    }
                    // Read as a signed int16; a negative team skips team colouring when the zone
                    // is spawned.
                    zone.team = reader.ReadInt16();
                    zone.radius = reader.ReadSingle();
                    zone.position.x = reader.ReadSingle();
                    zone.position.y = reader.ReadSingle();
                    zone.position.z = reader.ReadSingle();

                    repairZones[i] = zone;
                }

                // Read after every zone, as the last field.
                damageInterruptionTime = reader.ReadSingle();
            }
        }
    }
}
