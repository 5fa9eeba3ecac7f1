using UnityEngine;

/// <summary>
/// The mouse or joypad axis cell of an input assignment row.
/// </summary>
public sealed class InputAssignmentListBox : MonoBehaviour
{
}
