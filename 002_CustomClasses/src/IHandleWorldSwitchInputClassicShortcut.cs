/*
 * Input component with a parameterless classic-mode world-switch shortcut handler.
 */
using Framework.ES;

internal interface IHandleWorldSwitchInputClassicShortcut : IComponent, IInputComponent
{
    void HandleWorldSwitchInputClassicShortcut();
}
