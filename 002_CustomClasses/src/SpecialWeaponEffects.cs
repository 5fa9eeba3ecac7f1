/*
 * Holds optional replacement prefabs for muzzle flashes, projectiles and impacts, each in a plain
 * and an _E slot. Reset clears every slot to null. ResolvePrefab returns the replacement when one
 * is set and otherwise returns the regular prefab.
 */
using UnityEngine;

internal class SpecialWeaponEffects
{
    internal GameObject MuzzleFlashPrefab { get; set; }
    internal GameObject MuzzleFlashPrefab_E { get; set; }

    internal GameObject projectilePrefab { get; set; }
    internal GameObject projectilePrefab_E { get; set; }

    internal GameObject successfulImpactPrefab { get; set; }
    internal GameObject successfulImpactPrefab_E { get; set; }

    internal GameObject _SuccessfulImpactShieldsPrefab { get; set; }
    internal GameObject _SuccessfulImpactShieldsPrefab_E { get; set; }

    internal void Reset()
    {
        MuzzleFlashPrefab = null;
        MuzzleFlashPrefab_E = null;
        projectilePrefab = null;
        projectilePrefab_E = null;
        successfulImpactPrefab = null;
        successfulImpactPrefab_E = null;
        _SuccessfulImpactShieldsPrefab = null;
        _SuccessfulImpactShieldsPrefab_E = null;
    }

    internal GameObject ResolvePrefab(GameObject regularPrefab, GameObject requestedSpecialPrefab)
    {
        // Unity's overloaded == also treats a destroyed GameObject as null, so a destroyed
        // replacement falls back to the regular prefab.
        if (requestedSpecialPrefab == null)
        {
            return regularPrefab;
        }
        else
        {
            return requestedSpecialPrefab;
        }
    }
}
