/*
 * Owns the paint mode on/off state and the conditions under which painting input counts: no GUI
 * screen open, HUD not obstructed and the cursor locked. Tick flips the mode when the toggle
 * button is pressed and notifies subscribers. The charge-up actions are public callbacks that
 * CubePaintTool invokes during a bucket fill.
 */
using Svelto.IoC;
using System;

namespace CustomClasses.Mothership
{
    /// <summary>
    /// <para>This class is responsible for triggering the mode.</para>
    /// <para>However, the actual painting is done in <see cref="CubePaintTool"/>.</para>
    /// </summary>
    class PaintMode : IInitialize, Framework.Tick.ITickable
    {
        [Inject(true)] GUIInputController guiController { get; set; } //So we know when to stop painting
        [Inject(true)] ICursorMode cursorMode { get; set; }

        public bool PaintModeEnabled { get; private set; }
        private Action<bool> _onModeChanged;

        public Action<float> onBucketFillChargeUpStart;
        public Action<float> onBucketFillChargeUpUpdate;
        public Action onBucketFillChargeUpEnd;

        /// <summary>
        /// CubePaintTool checks this on every tick before it paints.
        /// </summary>
        public bool IsPaintingAllowed => PaintModeInputAllowed && PaintModeEnabled;

        //Conditions: No screen open, cursor not visible, no HUD obstruction
        private bool PaintModeInputAllowed => _openScreen == GuiScreens.None && !HUDEngine.IsObstructed && cursorMode.currentMode == Mode.Lock;

        GuiScreens _openScreen = GuiScreens.None;

        public event Action<bool> OnModeChanged
        {
            add
            {
                if (value == null)
                    return;

                try
                {
                    // A new subscriber is called at once with the current state so it starts in
                    // sync. An exception there is logged, and the handler is still added.
                    value(PaintModeEnabled);
                }
                catch (Exception ex)
                {
                    Utility.Console.LogError(ex);
                }

                _onModeChanged += value;
            }
            remove
            {
                if (value == null)
                    return;

                _onModeChanged -= value;
            }
        }

        public void OnDependenciesInjected()
        {
            //Subscribe to screen state changes
            guiController.OnScreenStateChange += ScreenStateChanged;

            PaintModeEnabled = false;
        }

        private void ScreenStateChanged()
        {
            // Cached on each screen change; PaintModeInputAllowed reads only this cached value.
            _openScreen = guiController.GetActiveScreen();
        }

        public void Tick(float deltaSec)
        {
            //Switching mode
            if (PaintModeInputAllowed && InputRemapper.Instance.GetButtonDown(InputActions.TOGGLE_PAINT_MODE))
            {
                PaintModeEnabled = !PaintModeEnabled;

                Utility.Console.Log($"Paint mode state changed: {PaintModeEnabled}");

                try
                {
                    // Exceptions from subscribers are logged here, so a failing handler does not
                    // stop Tick.
                    _onModeChanged?.Invoke(PaintModeEnabled);
                }
                catch (Exception ex)
                {
                    Utility.Console.LogError(ex);
                }
            }
        }
    }
}
