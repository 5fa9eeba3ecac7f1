/*
 * Declares a MonoBehaviour with no members that can be attached to GameObjects.
 */
using UnityEngine;

public sealed class OptimizationDebugger : MonoBehaviour
{
}
