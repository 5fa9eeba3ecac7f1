/*
 * A Unity button for starting a boss challenge. Awake maps each lock state to its overlay object
 * in a state manager, and SetButtonState switches between them. The info label is rebuilt from a
 * template with the minimum tier and the highest tier below the megabot tier. The countdown label
 * shows the cooldown time. A click rechecks ChallengeBattleAvailability, and only when it reports
 * Enabled does it set Boss as the desired mode and toggle the battle countdown screen.
 */
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    public class PlatoonChallengeButton : MonoBehaviour
    {
        public GameObject tierLockedState;
        public GameObject rankMatchLockedState;
        public GameObject coolDownLockedstate;
        public GameObject platoonLockedState;
        public UILabel countdownLabel;
        public UILabel countdownInfoLabel;
        public string countdownInfoText;
        /// <summary>
        /// The placeholder tokens that UpdateLabel replaces in countdownInfoText.
        /// </summary>
        public string maxTierString = "{MAX_TIER}";
        public string minTierString = "{MIN_TIER}";

        [Inject] internal GUIInputController guiInputController { private get; set; }
        [Inject] internal ChallengeBattleAvailability bossBattleAvailability { private get; set; }
        [Inject] internal DesiredGameMode desiredGameMode { private get; set; }

        public void SetButtonState(GameModeAvailabilityState state)
        {
            _stateManager.SetState(state);
        }

        public void SetMinBossTier(uint minBossTier)
        {
            _minBossTier = minBossTier;
            UpdateLabel();
        }

        public void SetMegabotTier(uint megaBossTier)
        {
            _megaBossTier = megaBossTier;
            UpdateLabel();
        }

        public void SetCooldownTime(int seconds)
        {
            countdownLabel.text = GuiUtilities.FormatTimeHMMSS(seconds);
        }

        void UpdateLabel()
        {
            // The label is restarted from the template each time, because earlier substitutions
            // would have removed the tokens.
            countdownInfoLabel.text = countdownInfoText;
            countdownInfoLabel.text = countdownInfoLabel.text.Replace(minTierString, _minBossTier.ToString());
            // The maximum shown is one below the megabot tier. For example, with "Tiers
            // {MIN_TIER}-{MAX_TIER}", a minimum of 3 and a megabot tier of 6, the label reads
            // "Tiers 3-5". A megabot tier of 0 wraps the uint to 4294967295.
            countdownInfoLabel.text = countdownInfoLabel.text.Replace(maxTierString, (_megaBossTier - 1).ToString());
        }

        void Awake()
        {
            // Shows the raw template, tokens included, until either tier setter is called.
            countdownInfoLabel.text = countdownInfoText;
            // The state manager controls the UIButton components on this same GameObject.
            _stateManager.SetNguiButtons(GetComponents<UIButton>());
            _stateManager.AddLockState(GameModeAvailabilityState.TierLocked, tierLockedState);
            _stateManager.AddLockState(GameModeAvailabilityState.RankLocked, rankMatchLockedState);
            _stateManager.AddLockState(GameModeAvailabilityState.CooldownLocked, coolDownLockedstate);
            _stateManager.AddLockState(GameModeAvailabilityState.PlatoonLocked, platoonLockedState);
        }

        void OnClick()
        {
            // Availability is checked again at click time instead of relying on the state the
            // button currently shows.
            if (bossBattleAvailability.GetBattleAvailability() == GameModeAvailabilityState.Enabled)
            {
                desiredGameMode.desiredMode = GameModeType.Boss;
                guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Toggle);
            }
        }

        uint _minBossTier;
        uint _megaBossTier;
        /// <summary>
        /// Created at field initialisation so that it exists before Awake configures it and before
        /// any SetButtonState call.
        /// </summary>
        EnterPlanetButtonStateManager _stateManager = new EnterPlanetButtonStateManager();
    }
}
