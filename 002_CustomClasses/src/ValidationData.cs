using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Produces an MD5 hash of the game's main managed assembly as uppercase hex.
/// </summary>
internal static class ValidationData
{
    internal static string GetData()
    {
        try
        {
            // Any I/O or hashing failure yields an empty result instead of an exception.
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(Application.dataPath + "/Managed/Assembly-CSharp.dll"))
                {
                    return md5.ComputeHash(stream).ToHex();
                }
            }
        }
        catch (Exception)
        {
            return "";
        }
    }

    /// <summary>
    /// Two uppercase hex digits per byte; a 16-byte MD5 hash gives 32 characters.
    /// </summary>
    private static string ToHex(this byte[] bytes)
    {
        var sb = new StringBuilder(bytes.Length * 2);
        for (int i = 0; i < bytes.Length; i++)
        {
            sb.Append(bytes[i].ToString("X2"));
        }
        return sb.ToString();
    }
}
