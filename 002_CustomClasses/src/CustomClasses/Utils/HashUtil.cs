/*
 * Compares two hash byte arrays element by element, and computes digests of a byte array or a
 * whole file with a hasher chosen from a HashType value.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace CustomClasses.Utils
{
    public static class HashUtil
    {
        /// <summary>
        /// Returns true if both hashes are equivalent.
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool AreHashesEqual(byte[] lhs, byte[] rhs)
        {
            // Arrays of different lengths never match. Otherwise the loop returns false at the
            // first differing byte and true only when every position agrees, so two empty arrays
            // count as equal.
            if (lhs.Length != rhs.Length)
            {
                return false;
            }
            int length = lhs.Length;
            for (int i = 0; i < length; i++)
            {
                if (lhs[i] != rhs[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static byte[] ComputeHash(this HashType hashType, string filePath)
        {
            // The whole file is read into memory before hashing, and a missing or unreadable file
            // surfaces as the IO exception thrown by File.ReadAllBytes.
            byte[] bytes = File.ReadAllBytes(filePath);
            return ComputeHash(hashType, bytes);
        }

        public static byte[] ComputeHash(this HashType hashType, byte[] data)
        {
            byte[] result;
            // Each case creates its hasher in a using block, so the hasher is disposed once its
            // digest is produced. An unrecognised value throws rather than returning null.
            switch (hashType)
            {
                case HashType.MD5:
                    using (SHA256 sha256 = SHA256.Create())
                    {
                        result = sha256.ComputeHash(data);
                    }
                    break;

                case HashType.SHA256:
                    using (SHA256 sha256 = SHA256.Create())
                    {
                        result = sha256.ComputeHash(data);
                    }
                    break;

                case HashType.SHA384:
                    using (SHA384 sha384 = SHA384.Create())
                    {
                        result = sha384.ComputeHash(data);
                    }
                    break;

                case HashType.SHA512:
                    using (SHA512 sha512 = SHA512.Create())
                    {
                        result = sha512.ComputeHash(data);
                    }
                    break;

                default:
                    throw new Exception($"Unknown hash type: {hashType}");
            }
            return result;
        }
    }
}
