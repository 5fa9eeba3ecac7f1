using CustomClasses.ReadWrite;
using NetworkEvents;

/// <summary>
/// A game clock value in seconds together with the network time it was taken at.
/// </summary>
internal sealed class GameTimeDependency : NetworkDependency
{
    public float time;
    public double netTime;

    public GameTimeDependency(byte[] data) : base(data)
    {
    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            time = reader.ReadSingle();
            netTime = reader.ReadDouble();
        }
    }
}
