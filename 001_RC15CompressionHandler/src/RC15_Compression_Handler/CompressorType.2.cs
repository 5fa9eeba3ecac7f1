namespace RC15_Compression_Handler
{
    /// <summary>
    /// Defines the types of compression that are support by this module.
    /// </summary>
    public enum CompressorType
    {
        /// <summary>
        /// Use gzip to compress/decompress data.
        /// </summary>
        Gzip = 0,

        /// <summary>
        /// Use deflate to compress/decompress data.
        /// </summary>
        Deflate = 1,

        /// <summary>
        /// Do not perform any compression on the data.
        /// </summary>
        None = 2
    }
}
