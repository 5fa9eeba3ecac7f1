/*
 * Carries a healed player and the cubes healed on that player's machine as a network message. The
 * wire format is one byte of player id and a 16-bit cube count, then for each cube its three grid
 * coordinates and a 24-bit heal amount. Deserialise reads this back into a reused list and reads a
 * 16-bit amount instead when the replay compatibility version is below 6300.
 */
using System.Collections.Generic;
using System.IO;
using CustomClasses.ReadWrite;
using NetworkEvents;

class HealedCubesDependency : NetworkDependency
{
    public int healedPlayer;
    public List<HitCubeInfo> healedCubes;

    public HealedCubesDependency(byte[] data) : base(data)
    {
    }

    public HealedCubesDependency(int _healedPlayer, List<HitCubeInfo> _healedCubes)
    {
        healedPlayer = _healedPlayer;
        healedCubes = _healedCubes;
    }

    public override byte[] Serialise()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // The id and the count are narrowed by unchecked casts, so an id above 255 or more
                // than 65535 cubes wraps instead of failing.
                writer.Write((byte)healedPlayer);
                var nCubes = healedCubes.Count;
                writer.Write((ushort)nCubes);
                for (int i = 0; i < nCubes; i++)
                {
                    var hitCubeInfo = healedCubes[i];
                    writer.Write(hitCubeInfo.gridLoc.x);
                    writer.Write(hitCubeInfo.gridLoc.y);
                    writer.Write(hitCubeInfo.gridLoc.z);
                    int24Serializer.WriteUInt24(writer, (uint)hitCubeInfo.damage);
                }
                return stream.ToArray();
            }
        }
    }

    public override void Deserialise(byte[] data)
    {
        // Reuses any existing list, so an instance can be deserialised again without keeping cubes
        // from the previous message.
        if (healedCubes == null)
        {
            healedCubes = new List<HitCubeInfo>();
        }
        else
        {
            healedCubes.Clear();
        }
        
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            healedPlayer = reader.ReadByte();
            var nCubes = reader.ReadUInt16();
            for (int i = 0; i < nCubes; i++)
            {
                var hci = new HitCubeInfo();
                // The owner is not on the wire; every cube takes the player id read above.
                hci.machineOwner = healedPlayer;
                // Each coordinate is read back as a single byte.
                hci.gridLoc.x = reader.ReadByte();
                hci.gridLoc.y = reader.ReadByte();
                hci.gridLoc.z = reader.ReadByte();
                if (CustomClasses.ReplaySystem.ReplayStatic.CompatibilityGameVersion >= 6300)
                {
                    hci.damage = (int)reader.ReadUInt24();
                }
                else
                {
                    hci.damage = reader.ReadUInt16();
                }
                healedCubes.Add(hci);
            }
        }
    }
}
