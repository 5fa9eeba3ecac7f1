/*
 * Shows a countdown label while a paint-mode bucket fill charges up. The label starts hidden once
 * injection completes. The start and update events both rewrite it with the incoming value, and
 * the end event hides it again. OnDestroy removes the handlers, so the injected PaintMode must
 * still be set by then.
 */
using CustomClasses.Mothership;
using Svelto.IoC;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace CustomClasses.UI.Mothership
{
    class BucketFillChargeUpTimer : MonoBehaviour, IInitialize
    {
        [SerializeField] private Text _timerLabel;

        [Inject(true)]
        PaintMode paintMode { get; set; }

        public void OnDependenciesInjected()
        {
            _timerLabel.gameObject.SetActive(false);
            paintMode.onBucketFillChargeUpStart += OnFill;
            paintMode.onBucketFillChargeUpUpdate += OnFill;
            paintMode.onBucketFillChargeUpEnd += OnFillEnd;
        }

        private void OnDestroy()
        {
            paintMode.onBucketFillChargeUpStart -= OnFill;
            paintMode.onBucketFillChargeUpUpdate -= OnFill;
            paintMode.onBucketFillChargeUpEnd -= OnFillEnd;
        }

        private void OnFill(float obj)
        {
            // The 0.05 offset shifts the one-decimal rounding below: 1.93 becomes 1.98 and prints
            // as 2.0 instead of 1.9.
            obj += 0.05f;

            _timerLabel.gameObject.SetActive(true);
            _timerLabel.text = "Filling in: " + "<b>" + obj.ToString("F1") + "</b>";
        }

        private void OnFillEnd()
        {
            _timerLabel.gameObject.SetActive(false);
        }
    }
}
