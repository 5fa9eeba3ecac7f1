/*
 * Shows a label, a colour widget and an arrow for the queue state that
 * PlatoonReadyForBattleDisplay pushes. After injection it subscribes to that event and to cursor
 * mode switches. OnDestroy undoes both subscriptions and kills any running tween.
 * WaitingForLocalPlayer flashes the arrow in an endless tween and, through Update, posts a
 * countdown sound every second. The other states stop the flashing. A cursor mode switch shows the
 * widgets only while the current state is visible and the mode is Lock.
 */
using System;
using Fabric;
using Holoville.HOTween;
using Svelto.IoC;
using UnityEngine;

public class PlatoonReadyForBattleView : MonoBehaviour, IInitialize
{
	private const float SOUND_PERIOD = 1f;

	public UILabel textLabel;

	public UIWidget colorWidget;

	public UIWidget coloredArrow;

	public string waitingForLocalPlayerText = string.Empty;

	public string waitingForRemotePlayerText = string.Empty;

	public string allPlayersPresentText = string.Empty;

	public Color waitingForLocalPlayerColour = Color.red;

	public Color waitingForRemotePlayerColour = new Color(1f, 0.4f, 0f);

	public Color allPlayersPresentColour = Color.green;

	private Sequence _tween;

	/// <summary>
	/// Remembers whether the current state should be shown, so OnCursorModeChange can hide and
	/// restore the widgets.
	/// </summary>
	private bool _visible;

	/// <summary>
	/// True only in WaitingForLocalPlayer; it drives the repeating sound in Update.
	/// </summary>
	private bool _waiting;

	private float _timeToSound = SOUND_PERIOD;

	[Inject(true)]
	internal PlatoonReadyForBattleDisplay platoonReadyForBattleDisplay { private get; set; }

	[Inject(true)]
	internal ICursorMode cursorMode { private get; set; }

	public void OnDependenciesInjected()
	{
		PlatoonReadyForBattleDisplay obj = platoonReadyForBattleDisplay;
		obj.UpdatePlatoonQueueState = (Action<PlatoonQueueState>)Delegate.Combine(obj.UpdatePlatoonQueueState, new Action<PlatoonQueueState>(UpdatePlatoonQueueState));
		cursorMode.OnSwitch += OnCursorModeChange;
	}

	private void OnDestroy()
	{
		cursorMode.OnSwitch -= OnCursorModeChange;
		PlatoonReadyForBattleDisplay obj = platoonReadyForBattleDisplay;
		obj.UpdatePlatoonQueueState = (Action<PlatoonQueueState>)Delegate.Remove(obj.UpdatePlatoonQueueState, new Action<PlatoonQueueState>(UpdatePlatoonQueueState));
		if (_tween != null)
		{
			_tween.Kill();
		}
	}

	private void Awake()
	{
		// The widgets stay hidden until the first state arrives.
		SetActive(false);
	}

	private void SetActive(bool active)
	{
		textLabel.gameObject.SetActive(active);
		colorWidget.gameObject.SetActive(active);
		coloredArrow.gameObject.SetActive(active);
	}

	private void UpdatePlatoonQueueState(PlatoonQueueState state)
	{
		switch (state)
		{
		case PlatoonQueueState.NotInQueue:
			SetActive(false);
			_visible = false;
			_waiting = false;
			StopFlashingArrow();
			break;
		case PlatoonQueueState.WaitingForLocalPlayer:
			// Shows the widgets whatever the cursor mode is; only a later cursor switch applies
			// the Lock check.
			SetActive(true);
			_visible = true;
			_waiting = true;
			textLabel.text = waitingForLocalPlayerText;
			colorWidget.color = waitingForLocalPlayerColour;
			FlashArrow();
			break;
		case PlatoonQueueState.WaitingForRemotePlayer:
			SetActive(true);
			_visible = true;
			_waiting = false;
			textLabel.text = waitingForRemotePlayerText;
			colorWidget.color = waitingForRemotePlayerColour;
			StopFlashingArrow();
			break;
		case PlatoonQueueState.EntirePlatoonInQueue:
			SetActive(true);
			_visible = true;
			_waiting = false;
			textLabel.text = allPlayersPresentText;
			colorWidget.color = allPlayersPresentColour;
			StopFlashingArrow();
			break;
		}
	}

	private void FlashArrow()
	{
		// Kills any earlier sequence so two tweens never drive the arrow colour at once.
		if (_tween != null)
		{
			_tween.Kill();
		}
		_tween = new Sequence(new SequenceParms());
		_tween.Append(HOTween.To(coloredArrow, 0.5f, new TweenParms().Prop("color", waitingForLocalPlayerColour).Ease(EaseType.EaseInOutSine)));
		_tween.Append(HOTween.To(coloredArrow, 0.5f, new TweenParms().Prop("color", Color.white).Ease(EaseType.EaseInOutSine)));
		// A loop count of -1 repeats forever; each cycle lasts 1 second, 0.5 fading to the waiting
		// colour and 0.5 back to white.
		_tween.loops = -1;
		_tween.Play();
	}

	private void StopFlashingArrow()
	{
		if (_tween != null)
		{
			_tween.Kill();
		}
		// Killing the tween can leave the arrow mid-fade, so its colour is reset to white.
		coloredArrow.color = Color.white;
	}

	private void PlaySound()
	{
		Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.LobbyCountdownLoud));
	}

	private void OnCursorModeChange(Mode mode)
	{
		SetActive(_visible && mode == Mode.Lock);
	}

	private void Update()
	{
		if (_waiting)
		{
			// At 60 fps (deltaTime about 0.0167) the timer drops below zero after roughly 60
			// frames, then refills to 1. It is not refilled when waiting stops, so the next
			// waiting period starts from whatever time was left.
			_timeToSound -= Time.deltaTime;
			if (_timeToSound < 0f)
			{
				_timeToSound = SOUND_PERIOD;
				PlaySound();
			}
		}
	}
}
