/// <summary>
/// Bound for the HUD respawn wait time; it has no state of its own.
/// </summary>
internal sealed class HUDWaitTimePresenter
{
}
