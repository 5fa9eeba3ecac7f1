namespace RC15_Compression_Handler.CompressionTypes
{
    public class NoCompression : ICompressor
    {
        public byte[] Compress(byte[] data)
        {
            return data;
        }

        public byte[] Decompress(byte[] data)
        {
            return data;
        }
    }
}
