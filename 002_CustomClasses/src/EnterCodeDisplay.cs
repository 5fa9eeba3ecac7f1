using Framework.ES;

/// <summary>
/// Screen entry for the enter-a-code screen; it only tracks whether the screen is open.
/// </summary>
internal sealed class EnterCodeDisplay : IComponent, IGUIDisplay
{
    bool _active;

    public GuiScreens screenType { get { return GuiScreens.EnterCodeScreen; } }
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
}
