/*
 * Drives a weapon manager from Unity's update loop and forwards the reload input to it. LateUpdate
 * and FixedUpdate call Tick and FixedTick, and HandleCharacterInput triggers Reload. For the local
 * machine, each of these is skipped while the local player is teleporting. weaponManager and local
 * are plain fields assigned from outside, and weaponManager must be set before the first update,
 * since both update methods dereference it.
 */
using CustomClasses;
using Framework.ES;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    public class FireTimingMonoBehaviour : MonoBehaviour, Framework.ES.IComponent, IHandleCharacterInput, IInputComponent
    {
        [Inject(true)]
        internal RailGunChargingAudio railGunChargingAudio { get; set; }
        [Inject(true)]
        internal LobbyGameStartPresenter lobbyGameStartPresenter { get; set; }
        [Inject(true)]
        internal NetworkMachineManager machineManger { get; set; }
        [Inject(true)]
        internal PlayerTeamsContainer playerTeamsContainer { get; set; }
        [Inject(true)]
        internal PlayerModifierContainer modifierContainer { get; set; }
        [Inject(true)]
        internal RailStateRemotePlayerManager remoteRailState { get; set; }
        [Inject(true)]
        internal MachineSpawnDispatcher machineSpawnDispatcher { get; set; }
        [Inject(true)]
        internal DestructionReporter machineDestructionReporter { get; set; }

        [Inject(true)]
        internal TeleportAnimSystem teleAnim { get; set; }

        internal IWeaponManager weaponManager;
        internal bool local;

        /// <summary>
        /// Set by OnEnable and OnDisable. HandleCharacterInput is a plain method that disabling the
        /// component does not stop, so it checks this flag to ignore input while the component is
        /// disabled.
        /// </summary>
        bool isEnabled = false;

        private void OnEnable()
        {
            isEnabled = true;
        }
        private void OnDisable()
        {
            isEnabled = false;
        }
        private void LateUpdate()
        {
            if (local && teleAnim.IsLocalPlayerTeleporting())
                return;
            weaponManager.Tick(gameObject);
        }
        private void FixedUpdate()
        {
            if (local && teleAnim.IsLocalPlayerTeleporting())
                return;
            weaponManager.FixedTick(gameObject);
        }

        public void HandleCharacterInput(InputCharacterData data)
        {
            if (WorldSwitching.GetGameState() != GameState.Simulation)
            {
                return;
            }

            if (!isEnabled)
            {
                return;
            }

            int key = (int)weaponManager.ReloadInputKey;

            // The input channel at the reload key's index counts as pressed above 0.5: a value of
            // 1 reloads, and 0.3 does not.
            if (data.data[key] > 0.5)
            {
                if (local && teleAnim.IsLocalPlayerTeleporting())
                    return;
                weaponManager.Reload();
            }
        }
    }
}
