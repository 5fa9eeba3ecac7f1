/*
 * Builds the hint progress path by cutting the last segment off Application.dataPath, e.g.
 * /Game/Game_Data gives /Game/HintProgress.txt.
 */
using UnityEngine;

namespace Services.Local
{
    static class HintProgressInfo
    {
        public static string FilePath { get { return Application.dataPath.Remove(Application.dataPath.LastIndexOf('/')) + "/" + LOCAL_PATH; } }
        public static readonly string LOCAL_PATH = "HintProgress.txt";
    }
}
