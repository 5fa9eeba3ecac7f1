/*
 * Drives the button that starts a megaboss battle. Awake resets the info label and registers each
 * lock-state GameObject with an EnterPlanetButtonStateManager. Other code then pushes the
 * availability state, the cooldown seconds and a CPU figure into the button. A click asks
 * megabossBattleAvailability for the state again and acts only when it is Enabled.
 */
using System;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    public class MegabossBattleButton : MonoBehaviour
    {
        public string minCpuString = "{MIN_CPU}";

        public GameObject megaSeatLockedState;
        public GameObject coolDownLockedstate;
        public GameObject rankLockedState;
        public GameObject platoonLockedState;

		public UILabel countdownLabel;
		public UILabel countdownInfoLabel;
		public string countdownInfoText;

        [Inject]
        internal GUIInputController guiInputController { private get; set; }

        [Inject]
        internal MegabossBattleAvailability megabossBattleAvailability { private get; set; }

        [Inject]
        internal DesiredGameMode desiredGameMode { private get; set; }

        private EnterPlanetButtonStateManager _stateManager = new EnterPlanetButtonStateManager();

        public void SetButtonState(GameModeAvailabilityState state)
        {
            _stateManager.SetState(state);
        }

        public void SetCooldownTime(int seconds)
        {
            countdownLabel.text = GuiUtilities.FormatTimeHMMSS(seconds);
        }

        public void SetMegaBossCpu(uint megaBossCpu)
        {
            // Replace acts on the label's current text. Once the placeholder has been replaced,
            // later calls find nothing to replace until Awake sets countdownInfoText again.
            countdownInfoLabel.text = countdownInfoLabel.text.Replace(minCpuString,megaBossCpu.ToString());
        }

        void Awake()
        {
            countdownInfoLabel.text = countdownInfoText;
            // The state manager gets every UIButton on this GameObject before the lock states are
            // added.
            _stateManager.SetNguiButtons(GetComponents<UIButton>());
            _stateManager.AddLockState(GameModeAvailabilityState.MegaSeatLocked, megaSeatLockedState);
            _stateManager.AddLockState(GameModeAvailabilityState.CooldownLocked, coolDownLockedstate);
            _stateManager.AddLockState(GameModeAvailabilityState.RankLocked, rankLockedState);
            _stateManager.AddLockState(GameModeAvailabilityState.PlatoonLocked, platoonLockedState);
        }

        void OnClick()
        {
            // The state is read fresh at click time and does not come from the last SetButtonState
            // call. Every state other than Enabled falls through the switch and the click does
            // nothing.
            var availabilityState = megabossBattleAvailability.GetBattleAvailability();
            switch (availabilityState)
            {
                case GameModeAvailabilityState.Enabled:
                    desiredGameMode.desiredMode = GameModeType.MegaBoss;
                    guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Toggle);
                    break;
            }
        }
    }
}
