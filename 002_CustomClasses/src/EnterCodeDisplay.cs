/// <summary>
/// Screen entry for the enter-a-code screen; it only tracks whether the screen is open.
/// </summary>
internal sealed class EnterCodeDisplay : ScreenEntryDisplay
{
    public EnterCodeDisplay() : base(GuiScreens.EnterCodeScreen, ShortCutMode.OnlyEsc) { }
}
