using System.IO;
using CustomClasses.ReadWrite;
using NetworkEvents;

/// <summary>
/// One player's latest input axes plus the one-shot actions pressed since the last update.
/// </summary>
internal sealed class PlayerInputChangedDependency : NetworkDependency
{
    public int owner;
    public InputCharacterData latestState = new InputCharacterData();
    public UpdateState updateState = new UpdateState();

    public PlayerInputChangedDependency(byte[] data) : base(data)
    {
    }

    /// <summary>
    /// Owner byte, axis count byte, one float per axis, then the pulseAR flag.
    /// </summary>
    public override byte[] Serialise()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                writer.Write((byte)owner);
                writer.Write((byte)latestState.data.Length);
                for (int i = 0; i < latestState.data.Length; i++)
                    writer.Write(latestState.data[i]);
                writer.Write(updateState.pulseAR);

                return ms.ToArray();
            }
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            owner = reader.ReadByte();
            latestState = new InputCharacterData();
            int axes = reader.ReadByte();
            for (int i = 0; i < axes; i++)
                latestState[i] = reader.ReadSingle();
            updateState = new UpdateState(reader.ReadBoolean());
        }
    }
}
