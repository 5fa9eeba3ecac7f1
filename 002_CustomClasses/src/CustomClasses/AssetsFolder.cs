/*
 * Resolves a folder named Assets beside the application's data folder and creates it when it is
 * absent. Start must run before path is read, because path returns the field that Start fills, and
 * each read re-checks that the folder exists.
 */
using System.IO;
using UnityEngine;

namespace CustomClasses
{
    static class AssetsFolder
    {
        public static string path
        {
            get
            {
                ValidateFolder(_path);
                return _path;
            }
        }

        public static string dataPath
        {
            get { return path + "/Data/"; }
        }

        public static string texturesPath
        {
            get { return path + "/Textures/"; }
        }

        static void ValidateFolder(string path)
        {
            if (!Directory.Exists(path))
                DirectoryUtil.CreateDirectoryAndLog(path);
        }

        static string _path;

        internal static void Start()
        {
            // Cuts dataPath at its last slash, so a data path of /Game/App_Data gives
            // /Game/Assets/.
            _path = Application.dataPath.Remove(Application.dataPath.LastIndexOf('/')).FastConcat("/Assets/");
            ValidateFolder(_path);
        }
    }
}
