/*
 * Slides a recording hint into view and blinks an indicator for a fixed time. After injection it
 * caches the rest and extended positions and creates a blinker ticked in the late loop, which is
 * removed again in OnDestroy. Show starts the blink, marks the hint as shown and schedules a hide
 * after displayDuration. Update eases the element toward whichever position matches the current
 * state.
 */
using Fabric;
using Svelto.IoC;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// Shows a GUI hint that a replay is being recorded
    /// </summary>
    sealed class ReplayStatusHint : HUDBehaviourBase, IInitialize
    {
        [SerializeField]
        internal float speed = 10;

        [SerializeField]
        internal GameObject movingElement;

        [SerializeField]
        internal float extendToPosition;

        [Header("How many blinks in 1 second")]
        [SerializeField]
        internal float recordingIndicatorBlinkRate = 1;

        [Header("How long to show the hint for")]
        [SerializeField]
        internal float displayDuration = 5;

        [SerializeField]
        internal Graphic recordingIndicator;

        Vector3 startPosition;
        Vector3 targetPosition;

        bool shown = false;

        private UIWidgetBlinker _blinker;

        public void OnDependenciesInjected()
        {
            startPosition = movingElement.transform.localPosition;
            // The extended position is offset only along local x.
            targetPosition = startPosition + new Vector3(extendToPosition, 0, 0);

            // The blinker runs for 1.5 times displayDuration, so it keeps blinking while the
            // element slides back.
            _blinker = new UIWidgetBlinker(recordingIndicator, displayDuration * 1.5f, recordingIndicatorBlinkRate, 1f);
            _blinker.SetBlinkingColor(new Color(0, 0, 0, 0));

            TickBehaviour.Instance.AddLate(_blinker);
        }

        void SetStatus(bool obj)
        {
            // Repeated calls with the same state do nothing, so the sound only plays on a
            // hidden-to-shown change.
            if (obj == shown)
            {
                return;
            }

            shown = obj;
            if (shown)
            {
                Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_TeleCoolDownClose", EventAction.PlaySound);
            }
        }

        private void Update()
        {
            var target = startPosition;

            if (this.shown)
            {
                target = this.targetPosition;
            }

            // Moving a fraction of the remaining distance each frame gives an ease-out: at speed
            // 10 and 60 fps, about a sixth of the gap is closed per frame.
            movingElement.transform.localPosition = Vector3.Lerp(movingElement.transform.localPosition, target, speed * Time.deltaTime);
        }

        private void OnDestroy()
        {
            TickBehaviour.Instance.RemoveLate(_blinker);
        }

        public void Show()
        {
            _blinker.StartBlinking(0);
            SetStatus(true);

            // Each Show schedules its own hide, and a hide from an earlier call still fires at its
            // own time.
            TaskRunner.Instance.Run(HideAfterDelay(displayDuration));
        }

        IEnumerator HideAfterDelay(float delay)
        {
            yield return WaitCache.GetWait(delay);
            SetStatus(false);
        }

    }
}
