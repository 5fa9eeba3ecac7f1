/*
 * Input component with a parameterless challenge-mode world-switch shortcut handler.
 */
using Framework.ES;

internal interface IHandleWorldSwitchInputBossShortcut : IComponent, IInputComponent
{
    void HandleWorldSwitchInputChallengeModeShortcut();
}
