/*
 * Starts playback of the configured Fabric audio event once, when the component starts, tied to
 * this GameObject.
 */
using UnityEngine;

public class ROBOAudioFabricAmbTriggerSpotfx : MonoBehaviour
{
    public string AudioFabricEvent = string.Empty;

    private void Start()
    {
        Fabric.EventManager.Instance.PostEvent(AudioFabricEvent, Fabric.EventAction.PlaySound, null, gameObject);
    }
}
