/*
 * Static slot for a wheel dust particle system; it stays null until something assigns it.
 */
using UnityEngine;

internal static class Effects
{
    internal static ParticleSystem WheelDust;
}
