/*
 * HUD component exposing visibility rules, including a GuiScreens whitelist, plus build and
 * set-active calls.
 */
using Framework.ES;

internal interface IHUD : IComponent
{
    bool VisibleInCountdown { get; }
    GuiScreens[] ScreenWhitelist { get; }
    bool ShouldBeVisible { get; }
    bool CanBeObstructed { get; }

    void Build();
    void SetHudActive(bool active);
}
