/*
 * Drives the overclock level HUD for the local player. Once dependencies are injected, it
 * subscribes to the advancement manager's level-up and clock-cycle events and registers with the
 * game start and spectator dispatchers. The view registers itself through RegisterView, which
 * hides it until the game starts, and clears the reference in UnregisterView. Events for other
 * players are filtered out through PlayerTeamsContainer.IsMe before they reach the view.
 */
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    internal sealed class OverclockLevelPresenter: IWaitForFrameworkDestruction, IInitialize
    {
        private OverclockLevelView _overclockLevelView;
        
        [Inject(true)]
        public OverclockerAdvancementManager overclokerAdvancementManager { private get; set ;}
        [Inject(true)]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Inject(true)]
        public GameStartDispatcher startDispatcher { private get; set; }
        [Inject(true)]
        public ISpectatorModeActivator spectatorModeActivator { private get; set; }
        
        /// <summary>
        /// Injection must have happened before these subscriptions run, because each handler relies
        /// on the injected managers.
        /// </summary>
        public void OnDependenciesInjected()
        {
            overclokerAdvancementManager.OnOverclockerLevelUp += HandleOnLevelUp;
            overclokerAdvancementManager.OnPlayerclockCyclesUpdate += HandleOnPlayerclockCyclesUpdate;
            startDispatcher.Register(HandleOnStart);
            spectatorModeActivator.Register(HandleOnSpectatorMode);
        }

        private void HandleOnStart()
        {
            _overclockLevelView.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the HUD while spectating and shows it again when spectator mode is turned off; the
        /// integer argument is ignored.
        /// </summary>
        private void HandleOnSpectatorMode(int a, bool enabled)
        {
            _overclockLevelView.gameObject.SetActive(!enabled);
        }

        /// <summary>
        /// Only the two advancement-manager subscriptions are removed here.
        /// </summary>
        public void OnFrameworkDestroyed()
        {
            overclokerAdvancementManager.OnOverclockerLevelUp -= HandleOnLevelUp;
            overclokerAdvancementManager.OnPlayerclockCyclesUpdate -= HandleOnPlayerclockCyclesUpdate;
        }
        
        /// <summary>
        /// The view stays inactive after registration and is only activated by HandleOnStart.
        /// </summary>
        public void RegisterView(OverclockLevelView overclockLevelView)
        {
            _overclockLevelView = overclockLevelView;

            if (overclokerAdvancementManager.IsEnabled())
            {
                _overclockLevelView.SwitchToNormalMode();
            }

            _overclockLevelView.gameObject.SetActive(false);
        }

        public void UnregisterView(OverclockLevelView overclockLevelView)
        {
            _overclockLevelView = null;
        }

        private void HandleOnPlayerclockCyclesUpdate(int playerId, float clockCyclesValue, float awardedClockCycles,
            float advancementPercentage)
        {
            // Awarded cycles are floored before they reach the view, so 12.9 is shown as 12.
            if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
            {
                _overclockLevelView.UpdateClockCycles(
                    Mathf.FloorToInt(awardedClockCycles),
                    advancementPercentage
                );
            }
        }
        
        private void HandleOnLevelUp(int playerId, uint levelId, OverclockerLevelData levelData)
        {
            if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
            {
                _overclockLevelView.LevelUp(levelId);
            }
        }
    }
}
