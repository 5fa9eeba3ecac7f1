using System;
using Framework.ES;

/// <summary>
/// Screen entry for the top bar. Each screen sets its style; OffScreen hides the bar and any other
/// style shows it, and listeners hear when it appears or goes. The bar counts as an active screen
/// only while it is opened as one.
/// </summary>
internal sealed class TopBarDisplay : IComponent, IGUIDisplay
{
    public event Action OnShowTopBar = delegate { };
    public event Action OnHideTopBar = delegate { };

    bool _shown = true;
    bool _open;

    public GuiScreens screenType { get { return GuiScreens.TopBar; } }
    public TopBarStyle topBarStyle { get; private set; }
    public ShortCutMode shortCutMode { get { return ShortCutMode.AllShortCuts; } }
    public bool isScreenBlurred { get { return false; } }

    public void SetDisplayStyle(TopBarStyle style)
    {
        topBarStyle = style;
        SetShown(style != TopBarStyle.OffScreen);
    }

    public GUIShowResult Show()
    {
        _open = true;
        SetShown(true);
        return GUIShowResult.Showed;
    }

    public bool Hide()
    {
        _open = false;
        SetShown(false);
        return true;
    }

    public bool IsActive()
    {
        return _open;
    }

    void SetShown(bool shown)
    {
        if (shown == _shown)
            return;
        _shown = shown;
        if (shown)
            OnShowTopBar();
        else
            OnHideTopBar();
    }
}
