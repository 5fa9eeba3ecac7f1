/*
 * Empty component, listed under Network/Utilities/EdsConsole in Unity's Add Component menu.
 */
using UnityEngine;

[AddComponentMenu("Network/Utilities/EdsConsole")]
public sealed class EdsConsoleRender : MonoBehaviour
{
}
