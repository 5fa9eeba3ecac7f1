/*
 * Carries a tower id and its new team id as a network payload. Each is written as one signed byte,
 * so values must fit in −128 to 127. Deserialise reads the two bytes in the same order and casts
 * through sbyte, so −1 round-trips as −1.
 */
using System.IO;
using CustomClasses.ReadWrite;
using NetworkEvents;

internal sealed class FusionTowerRespawnDependency : NetworkDependency
{
    public int towerId { get; private set; }
    public int newTeamId { get; internal set; }
    public FusionTowerRespawnDependency(byte[] data) : base(data) { }
    public FusionTowerRespawnDependency(int tower, int team)
    {
        towerId = tower;
        newTeamId = team;
    }

    public override byte[] Serialise()
    {
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(ms))
        {
            writer.Write((sbyte)towerId);
            writer.Write((sbyte)newTeamId);
            return ms.ToArray();
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            towerId = (sbyte)reader.ReadByte();
            newTeamId = (sbyte)reader.ReadByte();
        }
    }
}
