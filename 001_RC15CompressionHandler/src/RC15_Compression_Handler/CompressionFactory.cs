/*
 * Turns a CompressorType into a new ICompressor, and DifferenceFile builds its decompressor here.
 * A value other than None, Gzip or Deflate throws ArgumentException.
 */
using RC15_Compression_Handler.CompressionTypes;
using System;

namespace RC15_Compression_Handler
{
    public static class CompressionFactory
    {
        public static ICompressor GetCompressor(CompressorType type)
        {
            return type switch
            {
                CompressorType.None => new NoCompression(),
                CompressorType.Gzip => new GZipByteCompression(),
                CompressorType.Deflate => new DeflateStreamCompression(),
                _ => throw new ArgumentException(nameof(type)),
            };
        }
    }
}
