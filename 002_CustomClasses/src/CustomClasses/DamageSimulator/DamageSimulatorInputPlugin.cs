/*
 * Builds one InputCharacterData per Execute call from the remapped mouse, zoom, movement and fire
 * axes, and hands it to every registered character-input handler. The cursor mode passed to the
 * constructor switches axis reading on and off: axes are read only while the cursor is locked.
 */
using Framework.ES;
using System;

namespace CustomClasses.DamageSimulator
{
    /// <summary>
    /// Specifically designed for <seealso cref="MainDamageSimulator"/>
    /// Essentially just allows for number of frustrating bugs caused by the input system to be resolved
    /// because the <seealso cref="CharacterInputPlugin"/> only updates when a match is loaded in.
    /// </summary>
    class DamageSimulatorInputPlugin : IComponent, IInputPlugin
    {
        protected const float MOUSE_WHEEL_SENSITIVITY = 0.1f;

        /// <summary>
        /// Starting from an empty delegate lets Execute invoke the event with no null check, even
        /// when no handler is registered.
        /// </summary>
        protected event Action<InputCharacterData> OnCharacterInput = delegate { };
        protected bool _parseInput = true;

        public DamageSimulatorInputPlugin(ICursorMode cursorMode)
        {
            cursorMode.OnSwitch += OnCursorModeChange;
        }

        public void OnCursorModeChange(Mode cursorMode)
        {
            // Any mode other than Lock stops axis reading, but Execute still broadcasts an empty
            // InputCharacterData, so handlers get a frame with no input rather than no call.
            _parseInput = cursorMode == Mode.Lock;
        }

        public void RegisterComponent(IInputComponent component)
        {
            // Components that do not implement IHandleCharacterInput are ignored here and in
            // UnregisterComponent.
            if (component is IHandleCharacterInput)
                OnCharacterInput += (component as IHandleCharacterInput).HandleCharacterInput;
        }

        public void UnregisterComponent(IInputComponent component)
        {
            if (component is IHandleCharacterInput)
                OnCharacterInput -= (component as IHandleCharacterInput).HandleCharacterInput;
        }

        public virtual void Execute()
        {
            var data = new InputCharacterData();

            if (_parseInput)
            {
                var mouseX = InputRemapper.Instance.GetAxis("MouseX");
                // Only non-zero axes are written, so an axis that is idle this frame keeps
                // whatever default InputCharacterData gives it.
                if (mouseX != 0)
                    data.Set(CharacterInputAxis.MOUSE_X, mouseX);

                var mouseY = InputRemapper.Instance.GetAxis("MouseY");
                if (mouseY != 0)
                    data.Set(CharacterInputAxis.MOUSE_Y, mouseY);


                var zoom = InputRemapper.Instance.GetAxis("ZoomCamera");


                if (zoom != 0)
                {
                    data.Set(CharacterInputAxis.ZOOM_IN_OUT, zoom);
                }

                var horizontal = InputRemapper.Instance.GetAxis("Horizontal");
                if (horizontal != 0)
                    data.Set(CharacterInputAxis.HORIZONTAL, horizontal);

                var vertical = InputRemapper.Instance.GetAxis("Vertical");
                if (vertical != 0)
                    data.Set(CharacterInputAxis.VERTICAL, vertical);

                var fire = InputRemapper.Instance.GetAxis("Fire 1");
                if (fire != 0)
                    data.Set(CharacterInputAxis.FIRE_DAMAGE_SIM, fire);
            }

            OnCharacterInput(data);
        }
    }
}
