/*
 * Compresses and expands byte arrays as raw Deflate data with no length prefix or header added, so
 * the sending and receiving sides must use this same format.
 */
using System.IO;
using System.IO.Compression;

namespace RC15_Compression_Handler.CompressionTypes
{
    public class DeflateStreamCompression : ICompressor
    {
        public byte[] Compress(byte[] data)
        {
            var targetStream = new MemoryStream();

            // Disposing the DeflateStream flushes its last block before ToArray runs. It also
            // closes targetStream, but ToArray still returns the contents of a closed
            // MemoryStream.
            using (DeflateStream _infltr = new DeflateStream(targetStream, CompressionLevel.Optimal))
            {
                _infltr.Write(data, 0, data.Length);
            }

            return targetStream.ToArray();
        }

        public byte[] Decompress(byte[] data)
        {
            var sourceStream = new MemoryStream(data);
            var targetStream = new MemoryStream();

            using (DeflateStream _infltr = new DeflateStream(sourceStream, CompressionMode.Decompress))
            {
                _infltr.CopyTo(targetStream);
            }

            return targetStream.ToArray();
        }
    }
}
