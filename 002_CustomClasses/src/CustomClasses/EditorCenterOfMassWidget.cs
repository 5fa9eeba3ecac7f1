/*
 * Shows a HUD marker at the edited machine's centre of mass and lets the player hide it with an
 * editing input, remembering that choice in persistent settings. Build hooks the mass utility's
 * update event. Each update stores the total mass, asks the HUD engine to recheck visibility and
 * moves the world-positioned HUD to the new centre. Screen changes are tracked so the toggle only
 * reacts on allowed screens.
 */
using System;
using System.Linq;
using CustomClasses.Mothership;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses
{
    class EditorCenterOfMassWidget : HUDBehaviourBase, IHandleEditingInput, Framework.ES.IComponent, IInputComponent, IHUDScreenChangeListener
    {
        private const string DATA_KEY = "ShowComWidget";

        private float _currentMass;
        private bool _isEnabled = true;
        private WorldPositionedHUD _hud;
        private GuiScreens _activeGuiScreen = GuiScreens.None;

        #region Injectable Properties
        [Inject(true)]
        internal EditorMassUtility massUtil { get; private set; }
        [Inject(true)]
        internal HUDEngine hudEngine { get; private set; }
        #endregion

        public override GuiScreens[] ScreenWhitelist {
            get {
	            return new[] {
	                GuiScreens.None,
	                GuiScreens.Chat,
	                GuiScreens.Garage,
	            };
            }
        }

        public override bool ShouldBeVisible {
            get {
                // Hidden while the mass is zero, so an empty machine shows no marker even when the
                // widget is enabled.
                return base.ShouldBeVisible && _currentMass > 0f && _isEnabled;
            }
        }
        public override void Build() {
            _hud = GetComponent<WorldPositionedHUD>();
            if (_hud != null)
            {
                // The event is hooked only when the WorldPositionedHUD component exists, so
                // UpdatePosition never runs with a null _hud.
                massUtil.OnCenterOfMassUpdated += UpdatePosition;
            }

            bool enabled;
            // With no stored value the widget starts enabled.
            if (PersistentSettings.TryGetBool(DATA_KEY, out enabled))
            {
                _isEnabled = enabled;
            }
            else
            {
                _isEnabled = true;
            }
        }
        //Need to keep it with "toggle build settings".
        public void HandleEditingInput(InputEditingData data) {
            // Chat is whitelisted for visibility but excluded here, so the toggle works only on
            // the None and Garage screens, and only once the machine has mass.
            if (data[EditingInputAxis.TOGGLE_COM_WIDGET] == 1f 
                && _currentMass > 0f 
                && ScreenWhitelist.Contains(_activeGuiScreen) 
                && _activeGuiScreen != GuiScreens.Chat) {
                ToggleEnabled();
            }
        }

        private void ToggleEnabled()
        {
            _isEnabled = !_isEnabled;
            // Visibility is applied directly to the GameObject here rather than through the HUD
            // engine.
            gameObject.SetActive(ShouldBeVisible);

            if (_isEnabled)
            {
                Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, 1.1f);
            }
            else
            {
                Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, 0.9f);
            }
            // Saved after every toggle so that Build restores the same choice next time.
            PersistentSettings.SetBool(DATA_KEY, _isEnabled);
        }

        public void OnGuiScreenChanged(GuiScreens activeScreen) {
            _activeGuiScreen = activeScreen;
        }

        void UpdatePosition(Vector3 centerOfMass, float totalMass)
        {
            // The mass is stored before the visibility check because ShouldBeVisible reads it.
            _currentMass = totalMass;
            hudEngine.UpdateVisibility(this);
            _hud.offset = centerOfMass;
        }
        void OnDestroy() {
            massUtil.OnCenterOfMassUpdated -= UpdatePosition;
        }
    }
}
