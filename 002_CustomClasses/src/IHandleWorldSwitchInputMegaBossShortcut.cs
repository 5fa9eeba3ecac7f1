/*
 * Input component with a parameterless mega-boss-mode world-switch shortcut handler.
 */
using Framework.ES;

internal interface IHandleWorldSwitchInputMegaBossShortcut : IComponent, IInputComponent
{
    void HandleWorldSwitchInputMegaBossModeShortcut();
}
