/// <summary>
/// Holds one ToggleKinematicInfo reference, assigned by VisibleOnScreenData after injection.
/// </summary>
public sealed class VisibleOnScreenManager
{
    public ToggleKinematicInfo kinematicInfo;
}
