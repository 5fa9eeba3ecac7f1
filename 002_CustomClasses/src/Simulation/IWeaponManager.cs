/*
 * Keeps a machine's weapons. Weapons are registered and unregistered, and the owner is set by
 * player and machine id. The interface exposes refire period, reload progress, weapon counts, zoom
 * settings and fire-input flags. CanFire checks a single weapon. Reload is tied to an input axis,
 * and both Tick and FixedTick receive the game object to act on.
 */
using System;

namespace Simulation
{
    interface IWeaponManager
    {
        float actualRefirePeriod { get; }
        float reloadProgress{ get; }
        int numberWeapons { get; }
        int numberWeaponsReady { get; }
        float zoomFov { get; }
        bool allowZoom { get; }
        bool pressedFire { get; }
        bool justFired { get; }
        event Action OnAllWeaponsDestroyed;
        event Action OnFirstWeaponAdded;

        void RegisterWeapon(InternalBaseWeapon weapon);
        /// <summary>
        /// unregisterCompletely chooses between a full removal and a lesser one; what that means is
        /// up to the implementation.
        /// </summary>
        void UnregisterWeapon(InternalBaseWeapon weapon, bool unregisterCompletely);
        void SetOwner(int playerId, int machineId);
        bool CanFire(InternalBaseWeapon checkWeapon);
        CharacterInputAxis ReloadInputKey { get; }
        void Reload();
        void Tick(UnityEngine.GameObject gameObject);
        void FixedTick(UnityEngine.GameObject gameObject);
    }
}
