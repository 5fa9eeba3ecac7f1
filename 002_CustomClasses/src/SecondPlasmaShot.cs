/*
 * Serializable second-shot settings. The internal muzzle offset is not serialized, so it stays
 * 0.175.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class SecondPlasmaShot
{
    public bool fireTwice;
    public float secondFireDelay = 0.2f;
    public float secondFireDeviation = 0.05f;
    internal float secondFireMuzzleFlashOffset = 0.175f;
}
