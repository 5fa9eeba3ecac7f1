using UnityEngine;

/// <summary>
/// A script that disables teleportation - that is, teleportation can be instituted
/// only locally since the script is on local cubes, in scenes that don't teleport/
/// </summary>
public sealed class LocallyControlTeleportAway : MonoBehaviour
{
}
