/*
 * Shows a game timer's time in a Unity UI Text label, caching the latest value so the label can be
 * refreshed when re-enabled, and optionally deactivating the whole GameObject while the timer is
 * stopped.
 */
using Framework.ES;
using Simulation;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.Common.GUI {
    internal class GameTimerUnityUI : MonoBehaviour, IGameTimer, IComponent {
        [SerializeField] internal Text timeLabel = null;
        [SerializeField] internal bool disableGameObjectOnStop = false;

        private bool _active = true;
        private float _lastTime = 0;

        public void SetTime(float seconds) {
            // Cached even while inactive, so OnEnable can later show the most recent time instead
            // of a stale one.
            _lastTime = seconds;

            if(_active) {
                timeLabel.text = this.FormatTime(seconds);
            }
        }

        public void SetTimerActive(bool value) {
            _active = value;

            if(this.disableGameObjectOnStop) {
                this.gameObject.SetActive(value);
            }
        }

        private string FormatTime(float seconds) {
            return GuiUtilities.FormatTime(seconds);
        }

        private void OnEnable() {
            this.timeLabel.text = this.FormatTime(_lastTime);
        }
    }
}
