/*
 * Empty marker component carrying the ISkipCubeCombining and IDontInject interfaces.
 */
using UnityEngine;

internal class SkipCubeCombining : MonoBehaviour, ISkipCubeCombining, IDontInject
{
}
