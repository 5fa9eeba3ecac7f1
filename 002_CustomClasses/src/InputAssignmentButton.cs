using UnityEngine;

/// <summary>
/// The keyboard binding cell of an input assignment row.
/// </summary>
public sealed class InputAssignmentButton : MonoBehaviour
{
}
