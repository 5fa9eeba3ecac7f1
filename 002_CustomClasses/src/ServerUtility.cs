/// <summary>
/// utility class to get the server version of a level
/// </summary>
public static class ServerUtility
{
    const string serverSuffix = "Server";

    /// <summary>
    /// Retrieve the dedicated server name from the client one
    /// </summary>
    /// <param name="levelName">The client scene name.</param>
    /// <returns>The dedicated server scene name</returns>
    public static string GetServerLevelName(string levelName)
    {
        // Example: "Arena" gives "ArenaServer"; a null levelName gives just "Server".
        return levelName + serverSuffix;
    }
}
