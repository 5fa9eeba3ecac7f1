using UnityEngine;

/// <summary>
/// The shield dome over a team base; size is the base's size, by which the dome was scaled.
/// </summary>
public sealed class AlliesFusionShield : MonoBehaviour
{
    internal float size = 1f;
}
