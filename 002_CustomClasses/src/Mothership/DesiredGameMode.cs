namespace Mothership
{
    /// <summary>
    /// The game mode the player picked in the hub, read when the battle search starts.
    /// </summary>
    internal sealed class DesiredGameMode
    {
        public GameModeType desiredMode = GameModeType.Normal;
    }
}
