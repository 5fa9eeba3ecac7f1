/*
 * On Awake, loads a clip by name from an asset bundle container and assigns it to the
 * AudioComponent on the same object. It can also force 2D playback and override the component's
 * delay.
 */
using Fabric;
using UnityEngine;

#pragma warning disable CS0649

internal class AudioClipLoader : MonoBehaviour
{
	[SerializeField]
	private string clipName;

	[SerializeField]
	private string bundleContainerName;

	[SerializeField]
	private bool force2D;

	[SerializeField]
	private bool changeDelay;

	[SerializeField]
	private float delay;

	private void Awake()
	{
		AudioClip audioClip = AssetBundleContainer.LoadAudioClip(clipName, bundleContainerName);
		if (audioClip == null)
		{
            if (string.IsNullOrEmpty(bundleContainerName))
				Utility.Console.LogError("Failed to find audioClip " + clipName + " in bundle " + clipName);
            else
				Utility.Console.LogError("Failed to find audioClip " + clipName + " in bundle " + bundleContainerName);
			return;
		}
		Utility.Console.Log("LOADED CLIP: " + audioClip.name);
		AudioComponent component = GetComponent<AudioComponent>();
		// Without an AudioComponent, the loaded clip is only logged and nothing else changes.
		if (component != null)
		{
			component.AudioClip = audioClip;
			if (force2D)
			{
				// The override flag makes the component use the pan level set below instead of its
				// defaults.
				component.Override2DProperties = true;
				component.PanLevel = 0f;
			}
			if (changeDelay)
			{
				component.Delay = delay;
			}
		}
	}
}
