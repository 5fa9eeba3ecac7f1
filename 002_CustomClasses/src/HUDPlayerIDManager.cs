/// <summary>
/// Bound for the HUD player id widgets; it has no state of its own.
/// </summary>
internal sealed class HUDPlayerIDManager
{
}
