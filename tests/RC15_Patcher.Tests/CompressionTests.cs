using System;
using RC15_Compression_Handler;
using Xunit;

namespace RC15_Patcher.Tests
{
    public class CompressionTests
    {
        [Theory]
        [InlineData(CompressorType.None)]
        [InlineData(CompressorType.Gzip)]
        [InlineData(CompressorType.Deflate)]
        public void DecompressGivesBackWhatCompressTook(CompressorType type)
        {
            var compressor = CompressionFactory.GetCompressor(type);
            var random = new Random(15);
            foreach (var length in new[] { 0, 100, 3 * 1024 * 1024 })
            {
                var data = new byte[length];
                random.NextBytes(data);
                Array.Fill(data, (byte)7, 0, length / 2);
                Assert.Equal(data, compressor.Decompress(compressor.Compress(data)));
            }
        }
    }
}
