/*
 * Shows or hides its own GameObject on each PaintMode change. It is visible in paint mode when
 * showInPaintMode is set, and in build mode otherwise.
 */
using CustomClasses;
using CustomClasses.Mothership;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.UI.Mothership
{
    class ToggleOnPaintMode : MonoBehaviour, IInitialize
    {
        [Header("If true, this object will only be shown in paint mode, only in build mode if false")]
        public bool showInPaintMode = true;

        [Inject(true)]
        PaintMode paintMode { get; set; }

        public void OnDependenciesInjected()
        {
            paintMode.OnModeChanged += OnPaintModeChanged;
        }

        private void OnDestroy()
        {
            paintMode.OnModeChanged -= OnPaintModeChanged;
        }

        private void OnPaintModeChanged(bool shouldShow)
        {
            if (!showInPaintMode)
            {
                // Inverting the flag lets the same handler serve objects meant only for build
                // mode.
                shouldShow = !shouldShow;
            }

            gameObject.SetActive(shouldShow);
        }
    }
}
