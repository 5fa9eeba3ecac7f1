/*
 * Serializable tuning values for a weapon, such as aim speed, damage, damage split ratios,
 * projectile force, speed and range, shoot-through and recoil.
 */
using UnityEngine;

/// <summary>
/// Weapon Info
/// </summary>
[System.Serializable]
public sealed class WeaponInfo
{
    public float AimSpeed = 360.0f;
    public int DamageInflicted = 1;

    public float ProtoniumDamageScale = 1;
    /// <summary>
    /// The two damage ratios default to zero, so none of the damage is passed on unless they are
    /// set.
    /// </summary>
    public float DamageRatioPassedToChasis = 0.0f;
    public float DamageRatioConducted = 0.0f;

    public int Level = 1;
    public float ProjectileImpactForce = 5.0f;
    public float ProjectileSpeed = 10.0f;
    public float ProjectileRange = 25.0f;


    public bool ShootThrough = false;

    public float RecoilForce = 0.0f;
}
