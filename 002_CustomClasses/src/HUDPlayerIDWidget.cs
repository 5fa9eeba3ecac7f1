using UnityEngine;

/// <summary>
/// The HUD widget that shows a player's id; status effect icons are parented under it.
/// </summary>
public class HUDPlayerIDWidget : MonoBehaviour
{
}
