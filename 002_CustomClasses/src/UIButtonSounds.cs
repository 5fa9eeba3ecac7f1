using UnityEngine;

/// <summary>
/// Plays a sound when the button it sits on is clicked.
/// </summary>
public class UIButtonSounds : MonoBehaviour
{
    public AudioFabricGameEvents onClickSound;

    void OnClick()
    {
        Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(onClickSound));
    }
}
