using System;
using System.Collections.Generic;
using System.IO;

namespace CustomClasses.ReadWrite
{
    /// <summary>
    /// Writes little-endian values into a reusable buffer. Writers come from a pool and go back to
    /// it on Dispose, so the bytes must be copied out with ToArray before then.
    /// </summary>
    internal sealed class FastBinaryWriter : IDisposable
    {
        static readonly Stack<FastBinaryWriter> _pool = new Stack<FastBinaryWriter>();

        readonly MemoryStream _stream = new MemoryStream();
        readonly BinaryWriter _writer;

        FastBinaryWriter()
        {
            _writer = new BinaryWriter(_stream);
        }

        public static FastBinaryWriter CreateOrGetFromPool()
        {
            lock (_pool)
            {
                if (_pool.Count > 0)
                    return _pool.Pop();
            }
            return new FastBinaryWriter();
        }

        public void WriteByte(byte value)
        {
            _writer.Write(value);
        }

        public void WriteSByte(sbyte value)
        {
            _writer.Write(value);
        }

        public void WriteBoolean(bool value)
        {
            _writer.Write(value);
        }

        public void WriteUInt16(ushort value)
        {
            _writer.Write(value);
        }

        public void WriteUInt24(uint value)
        {
            _writer.Write((byte)value);
            _writer.Write((byte)(value >> 8));
            _writer.Write((byte)(value >> 16));
        }

        public void WriteSingle(float value)
        {
            _writer.Write(value);
        }

        public void WriteVectorByte3(Byte3 value)
        {
            _writer.Write(value.x);
            _writer.Write(value.y);
            _writer.Write(value.z);
        }

        public void WriteCompressedVector3(DataCompressor.V3Compressed value)
        {
            _writer.Write(value.x);
            _writer.Write(value.y);
            _writer.Write(value.z);
        }

        public byte[] ToArray()
        {
            _writer.Flush();
            return _stream.ToArray();
        }

        public byte[] ToByteArray()
        {
            return ToArray();
        }

        public void Dispose()
        {
            _stream.SetLength(0);
            lock (_pool)
            {
                _pool.Push(this);
            }
        }
    }
}
