/*
 * Declares a contract for compressing byte arrays and reversing that compression.
 */
namespace RC15_Compression_Handler
{
    public interface ICompressor
    {
        byte[] Compress(byte[] data);

        byte[] Decompress(byte[] data);
    }
}
