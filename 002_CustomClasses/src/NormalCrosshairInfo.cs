/*
 * Serializable holder for one crosshair parent object, set in the inspector.
 */
using UnityEngine;

[System.Serializable]
public sealed class NormalCrosshairInfo
{
    public GameObject CrosshairParent;
}
