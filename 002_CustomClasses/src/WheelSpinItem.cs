/*
 * Pairs a spinning visual transform with a wheel collider and computes a scale from their radii.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class WheelSpinItem
{
    public Transform spinningTransform;
    public WheelCollider wheel;
    public float radius = 1.0f;
    public float spinScale = 1.0f;
    public Vector3 axis = Vector3.right;

    [NonSerialized]
    public float sizeScale = 1f;

    public void InitSpinning()
    {
        if (radius > 0f)
        {
            // sizeScale is the collider radius over the authored radius; a non-positive radius
            // leaves it at 1.
            sizeScale = wheel.radius / radius;
        }
    }
}
