using UnityEngine;

/// <summary>
/// Store the world ground height to sync with map creator
/// Centralize it to have same height through each level
/// </summary>
public sealed class GroundHeightManager
{
    float _groundHeight;

    public void SetGroundHeight(GroundHeightMarker groundHeightMarker)
    {
        _groundHeight = groundHeightMarker.transform.position.y;
    }

    public float GetGroundHeight()
    {
        // Returns 0 until a marker has called SetGroundHeight; the last marker to call it wins.
        return _groundHeight;
    }
}
