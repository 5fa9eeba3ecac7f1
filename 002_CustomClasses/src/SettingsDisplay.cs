/// <summary>
/// Screen entry for the settings screen; it only tracks whether the screen is open.
/// </summary>
internal sealed class SettingsDisplay : ScreenEntryDisplay
{
    public SettingsDisplay() : base(GuiScreens.SettingsScreen, ShortCutMode.OnlyEsc) { }
}
