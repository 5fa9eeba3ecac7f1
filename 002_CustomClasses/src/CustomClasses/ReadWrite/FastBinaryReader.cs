using System;
using System.Buffers.Binary;

namespace CustomClasses.ReadWrite
{
    /// <summary>
    /// Reads little-endian values straight from a byte array, in the layout BinaryWriter and
    /// FastBinaryWriter produce. Offset is the next byte to read.
    /// </summary>
    internal sealed class FastBinaryReader : IDisposable
    {
        readonly byte[] _data;

        public int Offset;

        public FastBinaryReader(byte[] data)
        {
            _data = data;
        }

        public byte ReadByte()
        {
            return _data[Offset++];
        }

        public sbyte ReadSByte()
        {
            return (sbyte)_data[Offset++];
        }

        public bool ReadBoolean()
        {
            return _data[Offset++] != 0;
        }

        public short ReadInt16()
        {
            return BinaryPrimitives.ReadInt16LittleEndian(Next(2));
        }

        public ushort ReadUInt16()
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(Next(2));
        }

        public uint ReadUInt24()
        {
            uint value = (uint)(_data[Offset] | (_data[Offset + 1] << 8) | (_data[Offset + 2] << 16));
            Offset += 3;
            return value;
        }

        public int ReadInt24()
        {
            return (int)(ReadUInt24() << 8) >> 8;
        }

        public int ReadInt32()
        {
            return BinaryPrimitives.ReadInt32LittleEndian(Next(4));
        }

        public uint ReadUInt32()
        {
            return BinaryPrimitives.ReadUInt32LittleEndian(Next(4));
        }

        public float ReadSingle()
        {
            return BinaryPrimitives.ReadSingleLittleEndian(Next(4));
        }

        public double ReadDouble()
        {
            return BinaryPrimitives.ReadDoubleLittleEndian(Next(8));
        }

        public byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(_data, Offset, bytes, 0, count);
            Offset += count;
            return bytes;
        }

        public Byte3 ReadVectorByte3()
        {
            return new Byte3(ReadByte(), ReadByte(), ReadByte());
        }

        public DataCompressor.V3Compressed ReadCompressedVector3()
        {
            return new DataCompressor.V3Compressed(ReadInt16(), ReadInt16(), ReadInt16());
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The next size bytes; Offset moves past them.
        /// </summary>
        ReadOnlySpan<byte> Next(int size)
        {
            ReadOnlySpan<byte> bytes = _data.AsSpan(Offset, size);
            Offset += size;
            return bytes;
        }
    }
}
