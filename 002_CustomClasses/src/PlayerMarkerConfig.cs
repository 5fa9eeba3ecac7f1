/*
 * Serializable tuning values pairing a near and a far distance with the alpha and scale a player
 * marker uses at each end.
 */
using System;
using UnityEngine;
[Serializable]
public sealed class PlayerMarkerConfig
{
    public float maxDistance = 200f;

    public float minDistance = 20f;

    public float maxDistanceAlpha = 0.2f;

    public float minDistanceAlpha = 0.9f;

    public float maxDistanceScale = 0.5f;

    public float minDistanceScale = 1f;
}
