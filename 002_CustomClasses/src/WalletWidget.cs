/*
 * Shows soft and hard currency totals on two labels and counts them up toward new values when the
 * wallet reports a change. Each update also pulses a transform's scale. Each wallet change starts
 * one counting task per label on the task runner. The HUDStats open and close messages decide
 * whether the initial wait is skipped. The shown values live in _currentSC and _currentHC, and the
 * very first update sets a label instantly.
 */
using System.Collections;
using Mothership;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using Holoville.HOTween;
using UnityEngine;

public sealed class WalletWidget : MonoBehaviour, IChainListener
{
	public UILabel rpTotalLabel = null;
	public UILabel gcTotalLabel = null;

	public Transform scaleUpTransform = null;
	public bool animateUp = true;
	public float scaleUpSizeTime = 0.1f;
	public float scaleUpAmount = 2f;

	public float animate10Time = 0.5f;
	public float animate100Time = 1f;
	public float animate1000Time = 2f;
	public float initialWait = 0f;

	uint _currentSC;
	uint _currentHC;
	
	bool _isAlreadyVisible;
	bool _initialValueSet;

	Sequence _tweenSequence = null;
	
	[Inject(true)]
	public IWallet wallet { private get; set; }

	void Start ()
	{
		// Wallet Listener
		wallet.AddWalletChangedListener(OnWalletChange);
		_currentSC = 0;
		_currentHC = 0;
	}

	void OnEnable()
	{
		// Skips registration while the wallet has not been injected yet.
		if(wallet != null)
		{
			wallet.AddWalletChangedListener(OnWalletChange);
		}
	}

	void OnDisable()
	{
		wallet.RemoveWalletChangedListener(OnWalletChange);

		StopAllCoroutines();
	}

	void OnDestroy()
	{
		if(_tweenSequence != null)
		{
			_tweenSequence.Kill();
		}
	}
	
	void OnWalletChange(uint newSC, uint newHC)
	{
		StopAllCoroutines();

		// Both labels are updated only when rpTotalLabel is assigned; gcTotalLabel is then checked
		// on its own.
		if(rpTotalLabel != null)
		{
			if (rpTotalLabel != null)
			{
				TaskRunner.Instance.Run(AnimateNumber(true, newSC));
			}

			if (gcTotalLabel != null)
			{
				TaskRunner.Instance.Run(AnimateNumber(false, newHC));
			}
		}
	}

	public void Listen<T>(T message)
	{
		if(message is string)
		{
			string msg = message as string;
			if(msg == "HUDStatsOpen")
			{
				_isAlreadyVisible = true;
			}
			else if(msg == "HUDStatsClose")
			{
				_isAlreadyVisible = false;
			}
		}
	}

	IEnumerator AnimateNumber(bool isSC, uint endNumber)
	{
		// The initial wait applies only while the HUD stats panel is not marked open.
		if(!_isAlreadyVisible && initialWait > 0f)
			yield return WaitCache.GetWait(initialWait);
		
		UILabel currencyLabel;
		uint startNumber;
		if(isSC)
		{
			startNumber = _currentSC;
			currencyLabel = rpTotalLabel;
		}
		else
		{
			startNumber = _currentHC;
			currencyLabel = gcTotalLabel;
		}

		// The uint difference is cast to int, so a falling balance gives a negative range: 50 to
		// 40 gives -10.
		int range = (int)(endNumber - startNumber);
		var animateTime = 0.01f;

		// The first update has zero duration and sets the label directly. _initialValueSet is
		// shared by both currencies, so only the first task to reach here gets this.
		if(!_initialValueSet)
		{
			_initialValueSet = true;
			animateTime = 0f;
		}
		else if (range > 1)
		{
			// A range of 2 to 10 uses animate10Time, 11 to 100 animate100Time, and above 100
			// animate1000Time. A change of 1 or less, including any drop, keeps 0.01 seconds.
			animateTime = range <= 10
				? animate10Time
				: range > 100
					? animate1000Time
					: animate100Time;
		}

		StartSizeScaleSequence(animateTime);

		if(animateTime <= 0f)
		{
			currencyLabel.text = TextFormattingUtility.ToStringWithSpacing(endNumber);
			yield break;
		}
	
		float time = 0f;
		while(time < animateTime)
		{
			time += Time.deltaTime;
			float progress = Mathf.Clamp01(time / animateTime);

			// At progress 1 this gives startNumber plus range, which equals endNumber even for a
			// drop, because the uint addition wraps: 50 plus (uint)-10 gives 40.
			uint currentNumber = startNumber + (uint)Mathf.CeilToInt((progress * range));

			currencyLabel.text = TextFormattingUtility.ToStringWithSpacing(currentNumber);
			if(isSC)
			{
				_currentSC = currentNumber;
			}
			else
			{
				_currentHC = currentNumber;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Kills any running pulse, then scales up to scaleUpAmount over scaleUpSizeTime and back to
	/// one over four times that.
	/// </summary>
	void StartSizeScaleSequence(float animateTime)
	{
		if(scaleUpTransform != null)
		{
			if(_tweenSequence != null)
			{
				_tweenSequence.Kill();
			}

			_tweenSequence = new Sequence(new SequenceParms());
			_tweenSequence.Append(HOTween.To(scaleUpTransform, scaleUpSizeTime,
			                                 new TweenParms()
			                                 .Prop("localScale", Vector3.one * scaleUpAmount).Ease(EaseType.EaseInCubic)));
		
			_tweenSequence.Append(HOTween.To(scaleUpTransform, scaleUpSizeTime * 4f,
			                                 new TweenParms()
			                                 .Prop("localScale", Vector3.one).Ease(EaseType.EaseOutSine)));

			_tweenSequence.Play();
		}
	}
}
