using UnityEngine;

/// <summary>
/// Interface for getting the quaternion of a player's camera orientation.
/// (a lite version of IRobotCamera)
/// </summary>
public interface ICameraPosition
{
    Quaternion GetCameraOrientation();
}
