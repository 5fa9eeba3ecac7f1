/// <summary>
/// Receives the currently active GuiScreens value when notified.
/// </summary>
internal interface IHUDScreenChangeListener
{
    void OnGuiScreenChanged(GuiScreens activeScreen);
}
