/*
 * Holds only the count of fires used for averaging.
 */
using UnityEngine;

internal sealed class WeaponFireValidator
{
    public const int NUM_FIRES_TO_AVG = 18;
}
