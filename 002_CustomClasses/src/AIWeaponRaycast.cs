/*
 * Declares a sealed subclass of WeaponRaycast that adds no members of its own.
 */
using UnityEngine;

sealed class AIWeaponRaycast : WeaponRaycast
{
}
