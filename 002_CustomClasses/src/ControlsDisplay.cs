using Framework.ES;
using Framework.Tick;

/// <summary>
/// Screen entry for the controls screen; it only tracks whether the screen is open. Ticked with
/// the other mothership tickables, it has nothing to update while its view is absent.
/// </summary>
internal sealed class ControlsDisplay : IComponent, IGUIDisplay, ITickable
{
    bool _active;

    public GuiScreens screenType { get { return GuiScreens.ControlsScreen; } }
    public TopBarStyle topBarStyle { get { return TopBarStyle.FullScreenInterface; } }
    public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyEsc; } }
    public bool isScreenBlurred { get { return true; } }

    public GUIShowResult Show()
    {
        _active = true;
        return GUIShowResult.Showed;
    }

    public bool Hide()
    {
        _active = false;
        return true;
    }

    public bool IsActive()
    {
        return _active;
    }

    public void Tick(float deltaSec)
    {
    }
}
