/*
 * Shows whether the local player's nano smart aim is on, but only while the current machine
 * carries a NanoBeam weapon. The first spawn of the local player's machine 0 and every later local
 * machine switch both go through OnLocalMachineSwitched. That method decides visibility and sets
 * the state without sound. While the indicator is visible, LateTick polls the smart-aim flag each
 * frame and calls SetState with sound, so a toggle by the player produces a click. SetState
 * ignores repeated values, so the label, colours and sound change only when the flag flips.
 */
namespace CustomClasses.UI
{
    using Framework.Tick;
    using CustomClasses.InputSystem;
    using CustomClasses.Simulation.RobotSwitching;
    using Fabric;
    using Svelto.IoC;
    using UnityEngine;
    using UnityEngine.UI;
    using Utility;

    /// <summary>
    /// Displays whether the Nano Smart Aim is enabled or not.
    /// </summary>
    internal class NanoSmartAimIndicator : MonoBehaviour, IInitialize, ILateTickable
    {
        [Inject]
        private MachineSpawnDispatcher spawnDispatcher { get; set; }

        [Inject]
        private MachineSwitchDispatcher switchDispatcher { get; set; }

        [Inject]
        private PlayerTeamsContainer teamsContainer { get; set; }

        [Inject]
        private PlayerNamesContainer namesContainer { get; set; }

        [Inject]
        private InputBindingReader bindingReader { get; set; }

        [SerializeField]
        private UIHint hint = null;

        public Color enabledColor = Color.green;
        public Color disabledColor = Color.yellow;

        public Text enabledText;
        public Text bindingText;
        public Graphic[] colouredObjects;

        /// <summary>
        /// Null until the first SetState, so the first call always applies, even when the value is
        /// false.
        /// </summary>
        private bool? _previousState;

        private bool _isNano;

        /// <summary>
        /// Runs after injection. It falls back to a child UIHint when none was assigned, and keeps
        /// that hint hidden until a machine is known.
        /// </summary>
        public void OnDependenciesInjected()
        {
            if (hint == null)
            {
                hint = GetComponentInChildren<UIHint>();
            }
            hint.isShown = false;

            spawnDispatcher.onSpawnedIn += OnInitialSpawnIn;

            switchDispatcher.onLocalSwitchMachine += OnLocalMachineSwitched;

            if (bindingReader != null && bindingText != null)
            {
                bindingText.text = bindingReader.Get(InputActions.NANO_INTELIGENT_AIM_AXIS_NAME);
            }
        }

        private void OnDestroy()
        {
            switchDispatcher.onLocalSwitchMachine -= OnLocalMachineSwitched;
        }

        private void OnInitialSpawnIn(SpawnInParamaters data)
        {
            // Only the spawn of the local player's machine 0 counts. The handler removes itself
            // after that first match and leaves later changes to the switch dispatcher.
            if (data.machineId == 0
                && teamsContainer.IsMe(data.playerId, TargetType.Player))
            {
                spawnDispatcher.onSpawnedIn -= OnInitialSpawnIn;

                OnLocalMachineSwitched(data.playerId, data.machineId);
            }
        }

        private void OnLocalMachineSwitched(int playerId, int machineId)
        {
            // The category is looked up with the local player's name and the given machine index;
            // the playerId argument is not used here.
            var playerName = namesContainer.GetPlayerName(teamsContainer.localPlayerId);
            var weaponCategory = LobbyClientUnity.GetWeaponCategory(playerName, machineId);

            // One comparison drives the hint, the binding label and the LateTick polling flag at
            // once.
            _isNano = hint.isShown = weaponCategory == WeaponCategory.NanoBeam;
            if (bindingText != null)
            {
                bindingText.enabled = _isNano;
            }

            if (hint.isShown)
            {
                var enabled = global::Simulation.NanoBeamWeaponManagerPlayer.SmartAimEnabledByPlayer;
                SetState(enabled, false);
            }
            else
            {
                SetState(false, false);
            }
        }

        private void SetState(bool enabled, bool playSound)
        {
            if (_previousState.HasValue && enabled == _previousState.Value)
            {
                return;
            }

            Console.Log(
                string.Format(
                    "[{0}] SetState: {1}, prev: {2}, playSound: {3}",
                    GetType().Name,
                    enabled,
                    _previousState,
                    playSound));

            // Both enabled and disabled post the same click event, with 1.1 and 0.9 respectively
            // as the extra argument.
            if (enabled)
            {
                enabledText.text = "ENABLED";
                if (playSound)
                {
                    EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, 1.1F);
                }
            }
            else
            {
                enabledText.text = "DISABLED";
                if (playSound)
                {
                    EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, 0.9F);
                }
            }

            foreach (var graphic in colouredObjects)
            {
                if (enabled)
                {
                    graphic.color = enabledColor;
                }
                else
                {
                    graphic.color = disabledColor;
                }
            }

            _previousState = enabled;
        }

        /// <summary>
        /// Polls every late tick while the machine is nano. SetState returns early when the value
        /// has not changed, so repeated polls do nothing.
        /// </summary>
        public void LateTick(float deltaSec)
        {
            if (_isNano)
            {
                var enabled = global::Simulation.NanoBeamWeaponManagerPlayer.SmartAimEnabledByPlayer;
                SetState(enabled, true);
            }
        }

        /// <summary>
        /// Late-tick registration follows the object's enabled state, so a disabled indicator stops
        /// polling.
        /// </summary>
        private void OnEnable()
        {
            TickBehaviour.Instance.AddLate(this);
        }

        private void OnDisable()
        {
            TickBehaviour.Instance.RemoveLate(this);
        }
    }
}
