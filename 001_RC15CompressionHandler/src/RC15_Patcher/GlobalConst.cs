namespace RC15_Patcher
{
    /// <summary>
    /// The game path is relative, so it resolves against the process working directory.
    /// </summary>
    public static class GlobalConst
    {
        #region Constants

        /// <summary>
        /// The location of the game relative to the patcher.
        /// </summary>
        public const string GameLocation = "./robocraft15";

        /// <summary>
        /// The URL of the Update Server.
        /// </summary>
        public const string UpdateServer = "https://updates.example/";

        #endregion
    }
}
