/*
 * Adds a PlasmaCannonProjectile component to the given GameObject and returns the new component.
 */
using UnityEngine;

namespace CustomClasses.Weapons
{
    internal static class PlasmaCannonProjectileMbFactory
    {
        internal static PlasmaCannonProjectile Build(GameObject projectileGobj)
        {
            var script = projectileGobj.AddComponent<PlasmaCannonProjectile>();
            return script;
        }
    }
}
