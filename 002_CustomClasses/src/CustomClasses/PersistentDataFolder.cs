/*
 * Holds the folder path for persistent data, derived in Start from Unity's persistentDataPath with
 * one path segment rewritten, and creates that folder whenever it is missing.
 */
using System.IO;
using UnityEngine;

namespace CustomClasses
{
    static class PersistentDataFolder
    {
        static string _path;

        public static string path {
            get {
                // Checked on every read, so a folder deleted at runtime is created again; Start
                // must have run first to set _path.
                ValidateFolder(_path);

                return _path;
            }
        }

        static void ValidateFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                DirectoryUtil.CreateDirectoryAndLog(path);
            }
        }

        internal static void Start() {
            string regularPath = Application.persistentDataPath;
            _path = regularPath.Replace("Melrelor/RobocraftClient", "RC15");
            ValidateFolder(_path);
        }
    }
}
