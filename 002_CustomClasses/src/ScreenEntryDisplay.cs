using Framework.ES;

/// <summary>
/// Screen entry for a full-screen, blurred screen; it only tracks whether the screen is open.
/// </summary>
internal abstract class ScreenEntryDisplay : IComponent, IGUIDisplay
{
    readonly GuiScreens _screenType;
    readonly ShortCutMode _shortCutMode;
    bool _active;

    protected ScreenEntryDisplay(GuiScreens screenType, ShortCutMode shortCutMode)
    {
        _screenType = screenType;
        _shortCutMode = shortCutMode;
    }

    public GuiScreens screenType { get { return _screenType; } }
    public TopBarStyle topBarStyle { get { return TopBarStyle.FullScreenInterface; } }
    public ShortCutMode shortCutMode { get { return _shortCutMode; } }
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
}
