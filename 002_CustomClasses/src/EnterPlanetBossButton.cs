/*
 * Empty Unity component class with no fields or behaviour.
 */
using DesignByContract;

using UnityEngine;

public sealed class EnterPlanetBossButton : MonoBehaviour
{
}
