using UnityEngine;

/// <summary>
/// Plays the map's music event while the map is loaded.
/// </summary>
public sealed class MusicManager : MonoBehaviour
{
	public string MusicEventName;

	void Start()
	{
		if (!string.IsNullOrEmpty(MusicEventName))
			Fabric.EventManager.Instance.PostEvent(MusicEventName, Fabric.EventAction.PlaySound, gameObject);
	}

	void OnDestroy()
	{
		if (!string.IsNullOrEmpty(MusicEventName) && Fabric.EventManager.Instance != null)
			Fabric.EventManager.Instance.PostEvent(MusicEventName, Fabric.EventAction.StopSound, gameObject);
	}
}
