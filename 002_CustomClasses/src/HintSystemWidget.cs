/*
 * Shows one hint at a time through animations, sounds and a pulsing glow. Start registers this
 * widget with the injected hint controller and snaps every animation to the end of its hidden
 * state. ShowHint sets the text and starts a coroutine that plays the primary then the secondary
 * in-animations, starts the glow tween, waits out the rest of HintDuration and calls HideHint,
 * which plays the secondary then the primary out-animations. ShowingHint stays true from the start
 * of showing until hiding finishes, and it gates the glow tween.
 */
using System.Collections;
using ArenaMode;
using CustomClasses;
using Fabric;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Svelto.IoC;
using UnityEngine;

public sealed class HintSystemWidget : MonoBehaviour
{
	[System.NonSerialized]
	public bool ShowingHint;

	public UILabel HintLabel;

	public UITexture GlowTexture;

	public float HintDuration = 5f;

	public Color StartingColour = Color.white;

	public Color PulseColour = Color.magenta;

	public float StartingBrightness = 1f;

	public float PulseBrightness = 1f;

	public float PulseDuration = 1f;

	public EaseType PulseEase = EaseType.EaseInOutSine;

	public string[] PrimaryAnimationsIn = new string[1] { "HintSystemAnimateIn" };

	public string[] PrimaryAnimationsOut = new string[1] { "HintSystemAnimateOut" };

	public string[] SecondaryAnimationsIn = new string[1] { "HelpTicker_Opening" };

	public string[] SecondaryAnimationsOut = new string[1] { "HelpTicker_Closing" };

	private Animation[] _animationComponents;

	private Tweener _colourTweener;

	private Hint _currentHint;

	[Inject(true)]
	internal HintSystemController hintSystem { private get; set; }

	private void Start()
	{
		hintSystem.hintWidget = this;
		_animationComponents = GetComponentsInChildren<Animation>();
		PlayAnimations(PrimaryAnimationsOut);
		PlayAnimations(SecondaryAnimationsOut);
		// Setting every state's normalized time to 1 jumps the out animations just played to their
		// last frame, so the widget starts hidden without visibly animating.
		Animation[] animationComponents = _animationComponents;
		foreach (Animation val in animationComponents)
		{
			foreach (AnimationState val2 in val)
			{
				val2.normalizedTime = 1f;
			}
		}
		// When this bundle is present, the glow uses its texture and a different starting colour.
		if (AssetBundleContainer.HasBundle("HelpTicker_Glow_New"))
		{
			StartingColour = new Color(0f, 0.892f, 1f);
			GlowTexture.mainTexture = AssetBundleContainer.LoadTexture("HelpTicker_Glow_New", null);
		}
	}

	public void ShowHint(Hint hint)
	{
		// An inactive widget ignores the hint, because Unity cannot start a coroutine on an
		// inactive object.
		if (gameObject.activeInHierarchy)
		{
			PulseColour = hint.PulseColour;
			Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_HelpTickerAppear", EventAction.PlaySound);
			HintLabel.text = hint.DisplayText;
			_currentHint = hint;
			StartCoroutine(ShowHintCoroutine());
		}
	}

	private IEnumerator ShowHintCoroutine()
	{
		if (!string.IsNullOrEmpty(_currentHint.ShowSoundEvent))
		{
			Fabric.EventManager.Instance.PostEvent(_currentHint.ShowSoundEvent, EventAction.PlaySound);
		}
		ShowingHint = true;
		if (GlowTexture != null)
		{
			GlowTexture.color = StartingColour * StartingBrightness;
		}
		float animLength = PlayAnimations(PrimaryAnimationsIn);
		yield return WaitCache.GetWait(animLength);
		animLength = PlayAnimations(SecondaryAnimationsIn);
		yield return WaitCache.GetWait(animLength);
		TweenColour(true);
		if (!string.IsNullOrEmpty(_currentHint.SoundEvent))
		{
			Fabric.EventManager.Instance.PostEvent(_currentHint.SoundEvent, EventAction.PlaySound);
		}
		// Only the secondary in-animation length is subtracted, clamped at zero: HintDuration 5
		// with a 1.5 clip waits 3.5 before hiding.
		yield return WaitCache.GetWait(Mathf.Max(HintDuration - animLength, 0f));
		HideHint();
	}

	public void HideHint()
	{
		if (_currentHint != null && !string.IsNullOrEmpty(_currentHint.SoundEvent))
		{
			Fabric.EventManager.Instance.PostEvent(_currentHint.SoundEvent, EventAction.StopSound);
		}
		Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_HelpTickerDisappear", EventAction.PlaySound);
		// Stopping coroutines first cancels a running show coroutine, so it cannot call HideHint a
		// second time.
		StopAllCoroutines();
		StartCoroutine(HideHintCoroutine());
	}

	private IEnumerator HideHintCoroutine()
	{
		TweenColour(false);
		float animLength = PlayAnimations(SecondaryAnimationsOut);
		yield return WaitCache.GetWait(animLength);
		PlayAnimations(PrimaryAnimationsOut);
		ShowingHint = false;
		StopAllCoroutines();
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Plays each named clip on every Animation that has it, rewound first, and returns the longest
	/// clip length, or 0 when nothing matches, so a wait on it ends at once.
	/// </summary>
	private float PlayAnimations(string[] animationNames)
	{
		float result = 0f;
		string[] array = animationNames;
		foreach (string text in array)
		{
			Animation[] animationComponents = _animationComponents;
			foreach (Animation val in animationComponents)
			{
				AnimationClip clip = val.GetClip(text);
				if (clip != null)
				{
					val.Rewind();
					val.Play(text);
					result = Mathf.Max(result, clip.length);
				}
			}
		}
		return result;
	}

	private void TweenColour(bool towardsPulseColour)
	{
		if (GlowTexture != null && ShowingHint)
		{
			if (_colourTweener != null)
			{
				_colourTweener.Kill();
			}
			Color val = StartingColour * StartingBrightness;
			if (towardsPulseColour)
			{
				val = PulseColour * PulseBrightness;
			}
			// On completion HOTween sends TweenColour with the opposite flag, so the glow swings
			// between the two colours until ShowingHint turns false.
			_colourTweener = HOTween.To(GlowTexture, PulseDuration, new TweenParms().Prop("color", val).Ease(PulseEase).OnComplete(gameObject, "TweenColour", !towardsPulseColour, SendMessageOptions.RequireReceiver));
		}
	}
}
