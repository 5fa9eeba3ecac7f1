using System;

/// <summary>
/// Friction settings of a tank track's wheel colliders.
/// </summary>
[Serializable]
internal sealed class TankTrackFriction : WheelFriction
{
}
