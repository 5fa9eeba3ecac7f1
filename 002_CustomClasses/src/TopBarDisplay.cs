using System;
using Framework.ES;

/// <summary>
/// Screen entry for the top bar. Each screen sets its style; OffScreen hides the bar and any other
/// style shows it, and listeners hear when it appears or goes.
/// </summary>
internal sealed class TopBarDisplay : IComponent, IGUIDisplay
{
    public event Action OnShowTopBar = delegate { };
    public event Action OnHideTopBar = delegate { };

    bool _active = true;

    public GuiScreens screenType { get { return GuiScreens.TopBar; } }
    public TopBarStyle topBarStyle { get; private set; }
    public ShortCutMode shortCutMode { get { return ShortCutMode.AllShortCuts; } }
    public bool isScreenBlurred { get { return false; } }

    public void SetDisplayStyle(TopBarStyle style)
    {
        topBarStyle = style;
        if (style == TopBarStyle.OffScreen)
            Hide();
        else
            Show();
    }

    public GUIShowResult Show()
    {
        if (!_active)
        {
            _active = true;
            OnShowTopBar();
        }
        return GUIShowResult.Showed;
    }

    public bool Hide()
    {
        if (_active)
        {
            _active = false;
            OnHideTopBar();
        }
        return true;
    }

    public bool IsActive()
    {
        return _active;
    }
}
