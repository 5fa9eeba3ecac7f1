using UnityEngine;

/// <summary>
/// Pairs a Byte3 grid location with a rotation.
/// </summary>
public struct CubePlacedData
{
    public Byte3 gridLocation;
    public Quaternion rotation;
}
