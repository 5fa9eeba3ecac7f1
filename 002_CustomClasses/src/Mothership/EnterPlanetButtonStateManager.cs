using System.Collections.Generic;
using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// Shows a game mode button's look for its availability: the lock overlay of the current
    /// state, if it has one, and clickable buttons only while the mode is enabled.
    /// </summary>
    internal sealed class EnterPlanetButtonStateManager
    {
        readonly Dictionary<GameModeAvailabilityState, GameObject> _lockStates = new Dictionary<GameModeAvailabilityState, GameObject>();
        UIButton[] _buttons = new UIButton[0];

        public void SetNguiButtons(UIButton[] buttons)
        {
            _buttons = buttons;
        }

        public void AddLockState(GameModeAvailabilityState state, GameObject lockedState)
        {
            _lockStates[state] = lockedState;
        }

        public void SetState(GameModeAvailabilityState state)
        {
            foreach (KeyValuePair<GameModeAvailabilityState, GameObject> lockState in _lockStates)
            {
                if (lockState.Value != null)
                    lockState.Value.SetActive(lockState.Key == state);
            }

            bool enabled = state == GameModeAvailabilityState.Enabled;
            for (int i = 0; i < _buttons.Length; i++)
                _buttons[i].isEnabled = enabled;
        }
    }
}
