/// <summary>
/// Marks a behaviour that is switched off on machines in multiplayer.
/// </summary>
public interface IDisableInMultiplayer
{
}
