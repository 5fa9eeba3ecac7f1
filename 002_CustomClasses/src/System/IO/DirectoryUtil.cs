/*
 * Directory helpers: one creates each level of a backslash-separated path in turn, while the
 * others log the operation through Utility.Console.SystemLog and then call the matching Directory
 * method.
 */
using UnityEngine;

namespace System.IO
{
    internal static class DirectoryUtil
    {
        public static void CreateDirectoryRecursively(string path)
        {
            string[] paths = path.Split('\\');

            for (int i = 0; i < paths.Length; i++)
            {
                if (i > 0)
                {
                    // Each segment becomes the cumulative path, and a drive segment ending in a
                    // colon gets a backslash, so C:\a\b yields C:, C:\a and C:\a\b rather than the
                    // drive-relative C:a.
                    paths[i] = Path.Combine(paths[i - 1].EndsWith(":") ? paths[i - 1] + "\\" : paths[i - 1], paths[i]);
                }

                if (!Directory.Exists(paths[i]))
                {
                    Directory.CreateDirectory(paths[i]);
                }
            }
        }

        public static void CreateDirectoryAndLog(string path)
        {
            Utility.Console.SystemLog("Creating directory: " + path);
            Directory.CreateDirectory(path);
        }

        public static void MoveAndLog(string source, string destination)
        {
            Utility.Console.SystemLog("Moving: " + source + " =====> " + destination);
            Directory.Move(source, destination);
        }

        public static void DeleteAndLog(string path, bool recursive = false)
        {
            Utility.Console.SystemLog("Deleting directory: " + path + ". recursively: " + recursive);
            // With recursive false, a non-empty directory makes Directory.Delete throw.
            Directory.Delete(path, recursive);
        }
    }
}
