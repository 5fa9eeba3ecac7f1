using UnityEngine;

// Gameplay script to define the centre of the cube
// for occlusion test purposes

// ReSharper disable once CheckNamespace
public sealed class CubeCentrePosition : MonoBehaviour
{
}
