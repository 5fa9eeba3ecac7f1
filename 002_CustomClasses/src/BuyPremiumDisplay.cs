using Framework.ES;

/// <summary>
/// Screen entry for the premium purchase screen; its view hands itself over when the scene starts.
/// </summary>
internal sealed class BuyPremiumDisplay : IComponent, IGUIDisplay
{
    public BuyPremiumView view;

    public GuiScreens screenType { get { return GuiScreens.BuyPremium; } }
    public TopBarStyle topBarStyle { get { return TopBarStyle.FullScreenInterface; } }
    public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyGUINoSwitching; } }
    public bool isScreenBlurred { get { return true; } }

    public GUIShowResult Show()
    {
        view.Show();
        return GUIShowResult.Showed;
    }

    public bool Hide()
    {
        view.Hide();
        return true;
    }

    public bool IsActive()
    {
        return view.gameObject.activeSelf;
    }
}
