/// <summary>
/// Screen entry for the premium purchase screen; it only tracks whether the screen is open.
/// </summary>
internal sealed class BuyPremiumDisplay : ScreenEntryDisplay
{
    public BuyPremiumDisplay() : base(GuiScreens.BuyPremium, ShortCutMode.OnlyGUINoSwitching) { }
}
