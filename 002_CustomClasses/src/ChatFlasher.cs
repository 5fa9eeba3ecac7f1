using UnityEngine;

/// <summary>
/// Colours a chat tab's widget; SetNormalColor sets the colour it shows when not flashing.
/// </summary>
public sealed class ChatFlasher : MonoBehaviour
{
    public UIWidget widget;

    public void SetNormalColor(Color colour)
    {
        widget.color = colour;
    }
}
