/*
 * When a world switch runs, posts the configured sound event and then sets the dynamic mixer
 * switch to a fade-out mix. FadeIn, Priority and Duration expose the inspector fields through the
 * interface.
 */
using Fabric;
using Framework.ES;
using UnityEngine;

public sealed class PlayAudioOnWorldSwitching : MonoBehaviour, IComponent, IRunOnWorldSwitching
{
	public bool fadeIn;

	public AudioFabricGameEvents soundEvent;

	public float duration;

	public int priority = 2;

	public bool FadeIn => fadeIn;

	public int Priority => priority;

	public float Duration => duration;

	public void Execute(bool isWorkshop)
	{
		// Outside the mothership and for that one named level, the event becomes the teleport
		// transition. The change is written into the field, so it persists for later calls.
		if (!WorldSwitching.isMothership && LobbyClientUnity.levelToEnter == "RC_Planet_Mars_02")
		{
			soundEvent = AudioFabricGameEvents.TransitionTeleFrom;
		}
		Fabric.EventManager.Instance.PostEvent(soundEvent);
		Fabric.EventManager.Instance.PostEvent("DynamicMixer", EventAction.SetSwitch, "Mix_FadeOut_White");
	}
}
