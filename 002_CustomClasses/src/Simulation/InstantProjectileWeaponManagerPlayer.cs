/*
 * Player-controlled version of the weapon manager. It adds two more blocks on firing: no weapon
 * may fire while the alignment rectifier is running or while a respawn is active. Both flags are
 * set through interface callbacks.
 */
using UnityEngine;

namespace Simulation
{
    class InstantProjectileWeaponManagerPlayer : InstantProjectileWeaponManager, Framework.ES.IComponent, IAlignmentRectifierPausable, INotifiableOnRespawn
    {
        public bool alignmentRecifierPaused { get; private set; }

        private bool _isRespawning = false;

        public InstantProjectileWeaponManagerPlayer(GameObject gameObject, PlayerModifierContainer modifierContainer) : base(gameObject, modifierContainer)
        {

        }

        public override bool CanFire(InternalBaseWeapon checkWeapon)
        {
            // The base check runs first, so it can consume the pending pick and rearm the timer
            // even when a pause flag then refuses the shot.
            return base.CanFire(checkWeapon) && (alignmentRecifierPaused == false) && (_isRespawning == false);
        }

        public void AlignmentRectifierStarted()
        {
            alignmentRecifierPaused = true;
        }

        public void AlignmentRectifierEnded()
        {
            alignmentRecifierPaused = false;
        }

        /// <summary>
        /// Set true for the length of a respawn and false afterwards.
        /// </summary>
        public void RespawnActive(bool active)
        {
            _isRespawning = active;
        }
    }
}
