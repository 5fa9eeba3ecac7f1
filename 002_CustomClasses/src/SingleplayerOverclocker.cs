/*
 * Each tick, outside multiplayer and only while input is enabled and the local player's id is
 * registered, this lets the player raise their overclock level with plus or equals and lower it
 * with minus. A new level from 1 to overclockerData.GetHighestIndex() is applied through
 * PracticeModeLevelUp and completes the practice overclock hint.
 */
using Framework.Tick;
using Simulation;
using Svelto.IoC;
using UnityEngine;

internal class SingleplayerOverclocker : ITickable {
    [Inject(true)]
    internal OverclockerAdvancementManager overclockerAdvancementManager { private get; set; }

    [Inject(true)]
    internal OverclockerData overclockerData { private get; set; }
    
    [Inject(true)]
    internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

    [Inject(true)] public InputController inputController { private get; set; }
    [Inject(true)] public HintSystemController hints { private get; set; }
    
    public void Tick(float deltaSec) {
        if (!inputController.Enabled) {
            return;
        }
        if (WorldSwitching.IsMultiplayer()) {
            return;
        }
        if (!playerTeamsContainer.OwnIdIsRegistered())
        {
            return;
        }
        if (deltaSec == 0) { return; }

        overclockerAdvancementManager.TryGetPlayerOcLevel(0, out var ocLevel);

        bool increaseOC =
            Input.GetKeyDown(KeyCode.KeypadPlus) ||
            Input.GetKeyDown(KeyCode.Plus) ||
            Input.GetKeyDown(KeyCode.Equals);
        // Decrease is ignored when an increase key was also pressed in the same frame, so increase
        // wins.
        bool decreaseOC =
            !increaseOC && (
            Input.GetKeyDown(KeyCode.KeypadMinus) ||
            Input.GetKeyDown(KeyCode.Minus));

        if (!increaseOC && !decreaseOC) { return; }

        uint newOcLevel = overclockerAdvancementManager.GetPlayerOCLevel(playerTeamsContainer.localPlayerId);

        if (increaseOC) {
            newOcLevel += 1;
        } else if (decreaseOC) {
            newOcLevel -= 1;
        }

        // newOcLevel is unsigned: lowering from 0 wraps to uint.MaxValue, which the upper bound
        // rejects, and lowering from 1 gives 0, which the lower bound rejects.
        if (newOcLevel > 0 && newOcLevel <= overclockerData.GetHighestIndex()) {
            overclockerAdvancementManager.PracticeModeLevelUp(playerTeamsContainer.localPlayerId, newOcLevel);

            hints.ConditionCompleted(HintType.ShowPracticeOverclockInfo);
        }
    }
}
