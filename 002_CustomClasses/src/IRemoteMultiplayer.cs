/// <summary>
/// Receives, through a write-only property, whether the player is remote.
/// </summary>
public interface IRemoteMultiplayer
{
    bool isRemotePlayer { set; }
}
