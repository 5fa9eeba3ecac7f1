/*
 * Turns world-switch button presses, read through InputRemapper, into calls on registered input
 * components. RegisterComponent subscribes each handler interface a component implements to its
 * matching event. UnregisterComponent removes those same handlers again. Execute polls the
 * remapped buttons and raises the events, so handlers only run while their component is
 * registered.
 */
using System;
using Framework.ES;

internal sealed class WorldSwitchInputPlugin : IComponent, IInputPlugin
{
    /// <summary>
    /// Each event starts with a no-op lambda, so raising it with no subscribers never throws a
    /// NullReferenceException.
    /// </summary>
    event Action<bool> OnWorldSwitchInput = (a) => { };
    event Action OnWorldSwitchInputSinglePlayerShortcut = () => { };
    event Action OnWorldSwitchInputSandboxShortcut = () => { };
    event Action OnWorldSwitchInputMultiplayerShortcut = () => { };
    /// <summary>
    /// Wired to HandleWorldSwitchInputChallengeModeShortcut and raised by the
    /// "SwitchWorldToChallenge" button, despite the Boss name.
    /// </summary>
    event Action OnWorldSwitchInputBossShortcut = () => { };
    event Action OnWorldSwitchInputMegaBossShortcut = () => { };
    event Action OnWorldSwitchClassicShortcut = () => { };

    /// <summary>
    /// A component implementing several interfaces joins every matching event. Registering the same
    /// component twice adds its handler twice, so it would run twice per press.
    /// </summary>
    public void RegisterComponent(IInputComponent component)
    {
        if (component is IHandleWorldSwitchInput)
            OnWorldSwitchInput += (component as IHandleWorldSwitchInput).HandleWorldSwitchInput;
        if (component is IHandleWorldSwitchInputSinglePlayerShortcut)
            OnWorldSwitchInputSinglePlayerShortcut += (component as IHandleWorldSwitchInputSinglePlayerShortcut).HandleWorldSwitchInputSinglePlayerShortcut;
        if (component is IHandleWorldSwitchInputMultiplayerShortcut)
            OnWorldSwitchInputMultiplayerShortcut += (component as IHandleWorldSwitchInputMultiplayerShortcut).HandleWorldSwitchInputMultiplayerShortcut;
        if (component is IHandleWorldSwitchInputBossShortcut)
            OnWorldSwitchInputBossShortcut += (component as IHandleWorldSwitchInputBossShortcut).HandleWorldSwitchInputChallengeModeShortcut;
        if (component is IHandleWorldSwitchInputMegaBossShortcut)
            OnWorldSwitchInputMegaBossShortcut += (component as IHandleWorldSwitchInputMegaBossShortcut).HandleWorldSwitchInputMegaBossModeShortcut;
        if (component is IHandleWorldSwitchInputSandboxShortcut)
            OnWorldSwitchInputSandboxShortcut += (component as IHandleWorldSwitchInputSandboxShortcut).HandleWorldSwitchInputSandboxShortcut;
        if (component is IHandleWorldSwitchInputClassicShortcut)
            OnWorldSwitchClassicShortcut += (component as IHandleWorldSwitchInputClassicShortcut).HandleWorldSwitchInputClassicShortcut;
    }
    /// <summary>
    /// Removing a method-group delegate matches by target instance and method, so the same
    /// component object must be passed as was registered; removing an absent handler does nothing.
    /// </summary>
    public void UnregisterComponent(IInputComponent component)
    {
        if (component is IHandleWorldSwitchInput)
            OnWorldSwitchInput -= (component as IHandleWorldSwitchInput).HandleWorldSwitchInput;
        if (component is IHandleWorldSwitchInputSinglePlayerShortcut)
            OnWorldSwitchInputSinglePlayerShortcut -= (component as IHandleWorldSwitchInputSinglePlayerShortcut).HandleWorldSwitchInputSinglePlayerShortcut;
        if (component is IHandleWorldSwitchInputMultiplayerShortcut)
            OnWorldSwitchInputMultiplayerShortcut -= (component as IHandleWorldSwitchInputMultiplayerShortcut).HandleWorldSwitchInputMultiplayerShortcut;
        if (component is IHandleWorldSwitchInputBossShortcut)
            OnWorldSwitchInputBossShortcut -= (component as IHandleWorldSwitchInputBossShortcut).HandleWorldSwitchInputChallengeModeShortcut;
        if (component is IHandleWorldSwitchInputMegaBossShortcut)
            OnWorldSwitchInputMegaBossShortcut -= (component as IHandleWorldSwitchInputMegaBossShortcut).HandleWorldSwitchInputMegaBossModeShortcut;
        if (component is IHandleWorldSwitchInputSandboxShortcut)
            OnWorldSwitchInputSandboxShortcut -= (component as IHandleWorldSwitchInputSandboxShortcut).HandleWorldSwitchInputSandboxShortcut;
        if (component is IHandleWorldSwitchInputClassicShortcut)
            OnWorldSwitchClassicShortcut -= (component as IHandleWorldSwitchInputClassicShortcut).HandleWorldSwitchInputClassicShortcut;

    }
    
    public void Execute()
    {
        // Button down sends true and release sends false; because of the else-if, a down and up
        // seen in the same call sends only true.
        if (InputRemapper.Instance.GetButtonDown("SwitchWorld"))
            OnWorldSwitchInput(true);
        else if (InputRemapper.Instance.GetButtonUp("SwitchWorld"))
            OnWorldSwitchInput(false);

        // Only the first pressed shortcut in this order fires; with "SwitchWorldToBots" and
        // "SwitchWorldToMultiplayer" both down, only the single-player shortcut is raised. This
        // chain is independent of the SwitchWorld check above, so both can fire in one call.
        if (InputRemapper.Instance.GetButtonDown("SwitchWorldToBots"))
            OnWorldSwitchInputSinglePlayerShortcut();
        else if (InputRemapper.Instance.GetButtonDown("SwitchWorldToMultiplayer"))
            OnWorldSwitchInputMultiplayerShortcut();
        else if (InputRemapper.Instance.GetButtonDown("SwitchWorldToMegaBoss"))
            OnWorldSwitchInputMegaBossShortcut();
        else if (InputRemapper.Instance.GetButtonDown("SwitchWorldToChallenge"))
            OnWorldSwitchInputBossShortcut();
        else if (InputRemapper.Instance.GetButtonDown("SwitchWorldToClassic"))
            OnWorldSwitchClassicShortcut();
    }
}
