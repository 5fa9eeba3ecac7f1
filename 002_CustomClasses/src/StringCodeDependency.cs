using CustomClasses.ReadWrite;
using NetworkEvents;

/// <summary>
/// Carries one StringCode, sent as an Int32.
/// </summary>
internal sealed class StringCodeDependency : NetworkDependency
{
    public StringCode stringCode;

    public StringCodeDependency(byte[] data) : base(data)
    {
    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            stringCode = (StringCode)reader.ReadInt32();
        }
    }
}
