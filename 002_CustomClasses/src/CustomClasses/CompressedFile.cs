/*
 * Reads bundles packed in a custom container laid out as a fixed 9-byte header, a 2-byte hash
 * type, a 32-byte hash, a length-prefixed file name, a 1-byte compression type, a 32-bit
 * uncompressed length and then BZip2 or GZip data. Decompress checks the header, skips the hash
 * block, resolves the stored name against the output directory through GetOutputPath and streams
 * the payload through InternalDecompress into a new file. ExtractFileHashFromCompressedFile reads
 * the same layout only as far as the hash, so callers can compare it with a hash of an already
 * unpacked file.
 */
namespace CustomClasses
{
    using System;
    using System.IO;

    using CustomClasses.Utils;

    using ICSharpCode.SharpZipLib.BZip2;
    using ICSharpCode.SharpZipLib.GZip;

    using Serialization;

    public static class CompressedFile
    {
        /// <summary>
        /// Number of bytes compared against Header; it must stay equal to the length of that array,
        /// since both header loops index Header with it.
        /// </summary>
        internal const byte HEADER_SIZE = 9;

        /// <summary>
        /// Substituted for .unity3d in a bundle path to form the path of its packed counterpart.
        /// </summary>
        public static readonly string CompressedBundleExtension = ".unity3d_c";

        /// <summary>
        /// Expected opening bytes of every packed file; a file whose first HEADER_SIZE bytes differ
        /// in any position is rejected with InvalidFileHeaderException.
        /// </summary>
        internal static readonly byte[] Header =
        {
            3,
            6,
            167,
            (byte)'S',
            244,
            (byte)'H',
            27,
            167,
            (byte)'o'
        };

        /// <summary>
        /// Converts a compressed unity web player data file (.unity3d_c) to a useable file (.unity3d)
        /// </summary>
        public static void Decompress(string compressedFilePath, string outputDirectory)
        {
            using (Stream fileStream = File.Open(compressedFilePath, FileMode.Open))
            {
                using (BinaryReader reader = new BinaryReader(fileStream))
                {
                    //  check header
                    for (int i = 0; i < HEADER_SIZE; i++)
                    {
                        byte b = reader.ReadByte();

                        if (b != Header[i])
                        {
                            throw new InvalidFileHeaderException("Invalid compressed file. Header mismatch. " + compressedFilePath);
                        }
                    }

                    //  Get to the real data
                    //    Move to right after the start of the header data
                    //    At this point we have 9 bytes of the file read
                    //  skip 32bytes of the file hash, 2byte hashtype (unsigned)
                    fileStream.Position += 34;

                    // The stream now sits after the 9 header bytes plus the 34-byte hash block, so
                    // the next field is the stored file name.
                    string filename = reader.ReadStringUInt16Length();

                    // Values other than BZip and GZip match no case in InternalDecompress, which
                    // leaves the created output file empty.
                    CompressionType compressionTypeUsed = (CompressionType)reader.ReadByte();
                    // Size of the decompressed data, used to size the read buffer; it is not the
                    // number of compressed bytes left in the file.
                    int fileLength = reader.ReadInt32();

                    // Throws before any output file is created if the stored name would resolve
                    // outside outputDirectory.
                    string outputPath = GetOutputPath(outputDirectory, filename, compressedFilePath);

                    // FileMode.Create truncates an existing file of the same name, so an older
                    // unpacked bundle is overwritten.
                    using (Stream outStream = File.Open(outputPath, FileMode.Create))
                    {
                        //  decompress the data using the detected compression method.
                        InternalDecompress(fileLength, fileStream, outStream, compressionTypeUsed);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the stored file hash and its hash type from a compressed bundle
        /// </summary>
        public static byte[] ExtractFileHashFromCompressedFile(string compressedFilePath, out HashType hashType)
        {
            hashType = HashType.unknown;

            using (Stream fileStream = File.Open(compressedFilePath, FileMode.Open))
            {
                using (BinaryReader reader = new BinaryReader(fileStream))
                {
                    // Step past the header
                    //  check header
                    for (int i = 0; i < HEADER_SIZE; i++)
                    {
                        byte b = reader.ReadByte();

                        if (b != Header[i])
                        {
                            throw new InvalidFileHeaderException("Invalid compressed file. Header mismatch. " + compressedFilePath);
                        }
                    }

                    // The hash type comes straight after the header and before the 32 hash bytes;
                    // together they form the 34-byte block that Decompress skips.
                    hashType = (HashType)reader.ReadUInt16();

                    // Fixed at 32 bytes whatever hashType says.
                    int hashLength = 32;
                    byte[] hashBuffer = new byte[hashLength];

                    for (int i = 0; i < hashLength; i++)
                    {
                        hashBuffer[i] = reader.ReadByte();
                    }

                    // return the buffer with the hash
                    return hashBuffer;
                }
            }
        }

        #region Internal Operations

        private static string GetOutputPath(string outputDirectory, string filename, string compressedFilePath)
        {
            // The returned path is built from the raw stored name, but only after the checks below
            // show where it resolves; GetFullPath collapses segments such as .., so a name like
            // ../x.unity3d resolves to the parent folder and fails the prefix test.
            string outputPath = outputDirectory + "/" + filename;

            string fullBase = Path.GetFullPath(outputDirectory + "/");
            // Without a trailing separator a base such as C:\out would also be a prefix of
            // C:\out2\x, letting a sibling folder pass the test.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()) &&
                !fullBase.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }

            string fullOutput = Path.GetFullPath(outputPath);

            // The length test rejects an empty name: out plus / plus nothing resolves to the base
            // itself, equal in length, so no file name would remain.
            if (fullOutput.Length <= fullBase.Length ||
                !fullOutput.StartsWith(fullBase, StringComparison.Ordinal))
            {
                throw new InvalidFileHeaderException("Invalid compressed file. Output file name outside output directory. " + compressedFilePath);
            }

            return outputPath;
        }

        /// <summary>
        /// Writes all of data through a BZip2 or GZip stream, which the using block disposes once
        /// the write is done; any other compression type writes nothing.
        /// </summary>
        private static void InternalCompress(Stream outStream, byte[] data, CompressionType compressionType)
        {
            switch (compressionType)
            {
                case CompressionType.BZip:
                    using (BZip2OutputStream compressedStream = new BZip2OutputStream(outStream))
                    {
                        compressedStream.Write(data, 0, data.Length);
                    }
                    break;
                case CompressionType.GZip:
                    using (GZipOutputStream compressedStream = new GZipOutputStream(outStream))
                    {
                        compressedStream.Write(data, 0, data.Length);
                    }
                    break;
            }
        }

        private static void InternalDecompress(int fileLength, Stream streamToDecompress, Stream outStream, 
            CompressionType compressionType)
        {
            // The whole decompressed file is held in memory, so fileLength bytes are allocated up
            // front; a negative stored length makes this allocation throw.
            byte[] data = new byte[fileLength];

            switch (compressionType)
            {
                case CompressionType.BZip:
                    using (BZip2InputStream istream = new BZip2InputStream(streamToDecompress))
                    {
                        istream.Read(data, 0, fileLength);
                        outStream.Write(data, 0, fileLength);
                    }
                    break;
                case CompressionType.GZip:
                    using (GZipInputStream istream = new GZipInputStream(streamToDecompress))
                    {
                        istream.Read(data, 0, fileLength);
                        outStream.Write(data, 0, fileLength);
                    }
                    break;
            }
        }
        #endregion
    }
}
