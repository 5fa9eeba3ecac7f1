/*
 * Wraps GZip so that each compressed buffer starts with four bytes holding the uncompressed
 * length, written and read with BitConverter in the machine's byte order. Decompress uses that
 * prefix to size its output.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace RC15_Compression_Handler.CompressionTypes
{
    public class GZipByteCompression : ICompressor
    {
            public byte[] Compress(byte[] buffer)
            {
                using (var stream = new MemoryStream())
                {
                    // leaveOpen is true, so the stream can still be read after Close writes the
                    // gzip trailer. Position is reset to 0 so the read starts at the beginning.
                    using (var archive = new GZipStream(stream, CompressionMode.Compress, true))
                    {
                        archive.Write(buffer, 0, buffer.Length);
                        archive.Close();
                        stream.Position = 0;

                        var compressed = new byte[stream.Length];
                        stream.Read(compressed, 0, compressed.Length);

                        // Example: a 1000-byte input that compresses to 300 bytes gives a 304-byte
                        // result whose first four bytes encode 1000.
                        var gzBuffer = new byte[compressed.Length + 4];
                        System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
                        System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);

                        return gzBuffer;
                    }
                }
            }
            public byte[] Decompress(byte[] gzBuffer)
            {
                using (var ms = new MemoryStream())
                {
                    // The prefix alone sets the output size, and ReadExactly throws
                    // EndOfStreamException if the gzip data expands to fewer bytes than that.
                    int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                    ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                    var buffer = new byte[msgLength];

                    ms.Position = 0;
                    using (var archive = new GZipStream(ms, CompressionMode.Decompress))
                    {
                        archive.ReadExactly(buffer, 0, buffer.Length);
                    }

                    return buffer;
                }
            }
    }
}
