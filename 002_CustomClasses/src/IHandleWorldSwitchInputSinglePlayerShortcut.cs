/*
 * Input component with a parameterless single-player world-switch shortcut handler.
 */
using Framework.ES;

internal interface IHandleWorldSwitchInputSinglePlayerShortcut : IComponent, IInputComponent
{
    void HandleWorldSwitchInputSinglePlayerShortcut();
}
