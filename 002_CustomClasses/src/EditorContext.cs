/*
 * Empty context class binding the Unity context base to MainLevel.
 */
using UnityEngine;

internal sealed class EditorContext : UnityContext<MainLevel>
{
}
