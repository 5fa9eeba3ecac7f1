using System.IO;

/// <summary>
/// Reads and writes 24-bit integers as three bytes, low byte first. Signed values keep their
/// sign through bit 23, so -1 is written as FF FF FF.
/// </summary>
internal static class int24Serializer
{
    public static void WriteUInt24(BinaryWriter writer, uint value)
    {
        writer.Write((byte)value);
        writer.Write((byte)(value >> 8));
        writer.Write((byte)(value >> 16));
    }

    public static uint ReadUInt24(BinaryReader reader)
    {
        uint b0 = reader.ReadByte();
        uint b1 = reader.ReadByte();
        uint b2 = reader.ReadByte();
        return b0 | (b1 << 8) | (b2 << 16);
    }

    public static void WriteInt24(BinaryWriter writer, int value)
    {
        WriteUInt24(writer, (uint)value);
    }

    public static int ReadInt24(BinaryReader reader)
    {
        // Shifting the 24 bits up and back down again carries bit 23 into the sign.
        return (int)(ReadUInt24(reader) << 8) >> 8;
    }
}
