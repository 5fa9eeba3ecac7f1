using UnityEngine;

/// <summary>
/// Tracks whether the game window has the focus.
/// </summary>
public class GameFocus : MonoBehaviour
{
    public static bool hasFocus = true;

    void OnApplicationFocus(bool focus)
    {
        hasFocus = focus;
    }
}
