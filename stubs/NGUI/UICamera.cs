// Stand-in for NGUI's UICamera: the UI event camera; no device feeds it here, the player's input options send its events.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// Sends a UI event (OnPress, OnClick, ...) to an active object, as the camera does for a device event.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
