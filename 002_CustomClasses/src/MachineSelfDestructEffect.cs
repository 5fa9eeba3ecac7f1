/*
 * Shared holder for an explosion prefab, which MachineTeleportData fills in at Start.
 */
using UnityEngine;

sealed internal class MachineSelfDestructEffect
{
    public GameObject ExplosionPrefab;
}
