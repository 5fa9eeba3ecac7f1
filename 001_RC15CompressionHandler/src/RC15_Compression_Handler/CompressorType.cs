/*
 * Compression kinds that Main parses from the -compression argument by member name.
 */
namespace RC15_Compression_Handler
{
    public enum CompressorType
    {
        None,
        Gzip,
        Deflate
    }
}
