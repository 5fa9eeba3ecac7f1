using Framework.Tick;

/// <summary>
/// Screen entry for the controls screen; it only tracks whether the screen is open. Ticked with
/// the other mothership tickables, it has nothing to update while its view is absent.
/// </summary>
internal sealed class ControlsDisplay : ScreenEntryDisplay, ITickable
{
    public ControlsDisplay() : base(GuiScreens.ControlsScreen, ShortCutMode.OnlyEsc) { }

    public void Tick(float deltaSec)
    {
    }
}
