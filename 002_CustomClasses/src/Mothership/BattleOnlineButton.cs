/*
 * Main-menu button for normal battles. Awake gives its NGUI buttons and the megabot and platoon
 * lock overlays to a state manager, and SetButtonState switches between them. A click changes to
 * the battle countdown screen only when normal battles are enabled.
 */
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    public class BattleOnlineButton : MonoBehaviour
    {
        [Inject]
        internal GUIInputController guiInputController { private get; set; }
        [Inject]
        internal DesiredGameMode desiredGameMode { private get; set; }
        [Inject]
        internal NormalBattleAvailability normalAvailability { private get; set; }

        public GameObject megabotLockedState;
        public GameObject platoonLockedState;
        public string megabotInfoText;
        public UILabel megabotInfoLabel;

        private EnterPlanetButtonStateManager _stateManager = new EnterPlanetButtonStateManager();

        public void SetButtonState(GameModeAvailabilityState state)
        {
            _stateManager.SetState(state);
        }

        void Awake()
        {
            megabotInfoLabel.text = megabotInfoText;
            _stateManager.SetNguiButtons(GetComponents<UIButton>());
            _stateManager.AddLockState(GameModeAvailabilityState.MegabotLocked, megabotLockedState);
            _stateManager.AddLockState(GameModeAvailabilityState.PlatoonLocked, platoonLockedState);
        }

        void OnClick()
        {
            // Any other availability state ignores the click; the desired mode is set to Normal
            // before the screen change is requested.
            if (normalAvailability.GetBattleAvailability() == GameModeAvailabilityState.Enabled)
            {
                desiredGameMode.desiredMode = GameModeType.Normal;
                guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Toggle);
            }
        }
    }
}
