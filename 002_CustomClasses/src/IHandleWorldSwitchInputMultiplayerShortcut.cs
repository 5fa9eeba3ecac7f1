/*
 * Input component with a parameterless multiplayer world-switch shortcut handler.
 */
using Framework.ES;

internal interface IHandleWorldSwitchInputMultiplayerShortcut : IComponent, IInputComponent
{
    void HandleWorldSwitchInputMultiplayerShortcut();
}
