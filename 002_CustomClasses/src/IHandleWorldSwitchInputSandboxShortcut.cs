/*
 * Input component with a parameterless sandbox world-switch shortcut handler.
 */
using Framework.ES;

internal interface IHandleWorldSwitchInputSandboxShortcut : IComponent, IInputComponent
{
    void HandleWorldSwitchInputSandboxShortcut();
}
