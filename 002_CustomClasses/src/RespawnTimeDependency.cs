using CustomClasses.ReadWrite;

/// <summary>
/// Reads a respawn payload made of an owner byte followed by a double network spawn time.
/// </summary>
internal sealed class RespawnTimeDependency : NetworkEvents.NetworkDependency
{
    public double networkTimeSpawn;
    public int owner;

    public RespawnTimeDependency(byte[] data) : base(data)
    {
    }

    public override void Deserialise(byte[] data)
    {
        using (var stream = new FastBinaryReader(data))
        {
            // The read order has to match the sender's byte layout, with the owner first.
            owner = stream.ReadByte();
            networkTimeSpawn = stream.ReadDouble();
        }
    }
}
