/*
 * Serializable limits on a weapon's horizontal and vertical aim angles.
 */
using UnityEngine;
using System;

[Serializable]
public sealed class WeaponMoveLimits
{
    public float MinHorizAngle = -90.0f;
    public float MaxHorizAngle = 90.0f;

    public float MinVerticalAngle = -50.0f;
    public float MaxVerticalAngle = 50.0f;
}
