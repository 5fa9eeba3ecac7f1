/*
 * Shows a level-up popup whenever the injected player level reports a change after loading.
 * OnDependenciesInjected subscribes the handler and hides the animated child. PlayLevelUpAnimation
 * opens the popup, and the PlayCloseAnimation coroutine closes it after a delay. _isOpen is shared
 * between the open path and the close coroutine, so further changes while open only restart the
 * timer. OnDisable unsubscribes and stops any pending close.
 */
using System.Collections;
using Svelto.IoC;
using UnityEngine;

public sealed class LevelUpWidget : MonoBehaviour, IInitialize
{
	public UILabel levelLabel;

	public string levelUpAnimName = "HUD_Welldone_opening";

	public string closeAnimName = "HUD_Welldone_closing";

	public float RemainOpenTime = 1f;

	private bool _isOpen;

	private Animation _animation;

	[Inject(true)]
	public IPlayerLevel playerLevel { private get; set; }

	public void OnDependenciesInjected()
	{
		playerLevel.OnPlayerLevelChangedAfterLoading(OnPlayerLevelChange);
		_animation = GetComponentInChildren<Animation>();
		// Missing clips are blanked so later checks can use IsNullOrEmpty; an empty opening name
		// means the popup is never shown.
		if (_animation.GetClip(levelUpAnimName) == null)
		{
			levelUpAnimName = string.Empty;
		}
		if (_animation.GetClip(closeAnimName) == null)
		{
			closeAnimName = string.Empty;
		}
		_animation.gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		playerLevel.UnregisterOnPlayerLevelChangedAfterLoading(OnPlayerLevelChange);
		StopAllCoroutines();
	}

	private void OnPlayerLevelChange(uint level)
	{
		PlayLevelUpAnimation((int)level);
	}

	private void PlayLevelUpAnimation(int level)
	{
		levelLabel.text = level.ToString();
		if (!_isOpen)
		{
			if (string.IsNullOrEmpty(levelUpAnimName))
			{
				return;
			}
			_isOpen = true;
			_animation.gameObject.SetActive(true);
			_animation.Rewind();
			_animation.Play(levelUpAnimName);
			Fabric.EventManager.Instance.PostEvent("DynamicMixer", Fabric.EventAction.MixerPushState, "Mix_GUI_Playing");
			Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_pickup_gui_levelup_open");
		}
		else
		{
			// Already open: the pending close is cancelled so the coroutine started below waits
			// the full time again.
			StopAllCoroutines();
		}
		StartCoroutine(PlayCloseAnimation());
	}

	private IEnumerator PlayCloseAnimation()
	{
		// Waits for the longest clip on the Animation plus RemainOpenTime; clips of 0.8 s and 1.2
		// s with the default 1 s give a 2.2 s wait.
		float longestAnimDuration = 0f;
		foreach (AnimationState state in _animation)
		{
			longestAnimDuration = Mathf.Max(longestAnimDuration, state.length);
		}
		yield return WaitCache.GetWait(longestAnimDuration + RemainOpenTime);
		_isOpen = false;
		if (!string.IsNullOrEmpty(closeAnimName))
		{
			_animation.Play(closeAnimName);
		}
		else
		{
			_animation.gameObject.SetActive(false);
		}
		Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_pickup_gui_levelup_close");
		Fabric.EventManager.Instance.PostEvent("DynamicMixer", Fabric.EventAction.MixerPopState, "Mix_GUI_Playing");
	}
}
