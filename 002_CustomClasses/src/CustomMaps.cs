/*
 * Classifies scene names by exact, case-sensitive match against two fixed lists. Any scene not
 * among the eight listed names counts as custom, and only one scene uses a custom loading screen.
 */
using System.Linq;

public static class CustomMaps
{
    public static readonly string[] VanillaMaps = new string[]
    {
        "RC_Mothership",
        "RC_Planet_Mars_01",
        "RC_Planet_Mars_01_Boss",
        "RC_Planet_Mars_01_CTF",
        "RC_Planet_Mars_02",
        "RC_Planet_Mars_03",
        "RC_Planet_Neptune_01_CTF",
        "RC_Planet_Neptune_02_CTF"
    };

    private static readonly string[] UsesCustomLoadingScreen = new string[]
    {
        "RC_Planet_Mars_01_CTF"
    };

    public static bool HasCustomLoadingScreen(string sceneName)
    {
        return UsesCustomLoadingScreen.Contains(sceneName);
    }

    /// <summary>
    /// An empty, null or misspelled name also counts as custom, since anything absent from the list
    /// does.
    /// </summary>
    public static bool IsCustomMap(string sceneName)
    {
        return !VanillaMaps.Contains(sceneName);
    }
}
