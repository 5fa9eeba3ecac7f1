/*
 * Adapts the rail gun manager to player machines. Ticking is skipped entirely during simulation
 * replays, and firing is also blocked while the alignment rectifier runs or a respawn is active.
 * Outside multiplayer, the first charge is shortened from construction on.
 */
using Console = Utility.Console;
using Framework.ES;
using System;
using UnityEngine;
namespace Simulation
{
    internal class RailGunWeaponManagerPlayer : RailGunWeaponManager, IComponent, IAlignmentRectifierPausable, INotifiableOnRespawn
    {
       
        public bool alignmentRecifierPaused { get; private set; }

       
        private bool _isRespawning;

        private bool _isReplay;

        public RailGunWeaponManagerPlayer(FireTimingMonoBehaviour fireTimingMonoBehaviour) : base(fireTimingMonoBehaviour)
        {
            // Replay state is read once here, so it holds for the manager's whole lifetime.
            _isReplay = WorldSwitching.GetGameState() == GameState.SimulationReplay;
            if (!WorldSwitching.IsMultiplayer())
            {
                // Single-player games shorten the very first charge, not only charges after a
                // respawn.
                _isFirstReload = true;
            }
        }

        public override void Tick(GameObject gameObject)
        {
            if (_isReplay)
            {
                return;
            }
            base.Tick(gameObject);
        }

        public override bool CanFire(InternalBaseWeapon checkWeapon)
        {
            // Both extra flags are set by callbacks below and only block firing; charging goes on
            // meanwhile.
            return base.CanFire(checkWeapon) &&
                   !alignmentRecifierPaused &&
                   !_isRespawning;
        }

        public void AlignmentRectifierStarted()
        {
            alignmentRecifierPaused = true;
        }

        public void AlignmentRectifierEnded()
        {
            alignmentRecifierPaused = false;
        }

        public void RespawnActive(bool active) {
            _isRespawning = active;
        }
    }
}
