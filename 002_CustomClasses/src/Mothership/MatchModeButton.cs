/*
 * Drives the match mode entry button. Awake resets the tier label from tierInfoText and hands the
 * button's UIButton components to the state manager. It also registers the objects shown for the
 * tier-locked and platoon-locked states. SetButtonState forwards an availability state to that
 * manager. A click re-checks availability and, only when enabled, selects match mode and opens the
 * battle countdown screen.
 */
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    public class MatchModeButton : MonoBehaviour
    {
        [Inject(true)]
        internal GUIInputController guiInputController { private get; set; }
        [Inject(true)]
        internal DesiredGameMode desiredGameMode { private get; set; }
        [Inject(true)]
        internal MatchModeAvailability matchModeAvailability { private get; set; }

        private EnterPlanetButtonStateManager _stateManager = new EnterPlanetButtonStateManager();

        public GameObject tierLockedState;
        public GameObject platoonLockedState;
        public UILabel tierInfoLabel;
        public string tierInfoText;
        /// <summary>
        /// Placeholder in tierInfoText that SetMatchModeTier replaces with the tier number.
        /// </summary>
        public string tierString = "{TIER}";

        public void SetButtonState(GameModeAvailabilityState state)
        {
            _stateManager.SetState(state);
        }

        /// <summary>
        /// Replacement works only while the placeholder is still in the label. With "Tier {TIER}"
        /// and 3 the label becomes "Tier 3", and a later call finds no placeholder and changes
        /// nothing until Awake resets the text.
        /// </summary>
        public void SetMatchModeTier(uint matchModeTier)
        {
            tierInfoLabel.text = tierInfoLabel.text.Replace(tierString, matchModeTier.ToString());
        }

        private void Awake()
        {
            tierInfoLabel.text = tierInfoText;
            _stateManager.SetNguiButtons(GetComponents<UIButton>());
            _stateManager.AddLockState(GameModeAvailabilityState.TierLocked, tierLockedState);
            _stateManager.AddLockState(GameModeAvailabilityState.PlatoonLocked, platoonLockedState);
        }

        private void OnClick()
        {
            // Availability is queried afresh here rather than taken from the state last shown on
            // the button.
            if(matchModeAvailability.GetBattleAvailability() == GameModeAvailabilityState.Enabled)
            {
                desiredGameMode.desiredMode = GameModeType.MatchMode;
                guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Toggle);
            }
        }
    }
}
