/*
 * Drives an animated rewards panel that shows non-premium and premium bonus figures side by side,
 * greying out whichever column does not apply to the player. Once injection completes, the widget
 * registers itself on the injected LevelRewardsController. SetValues only stores formatted
 * strings, and UpdateWidgets copies them onto the labels when the panel opens. Show opens the
 * panel, Hide closes it, and ShowNextValues closes it and reopens it with the newest stored
 * values. The two coroutines that run when the open or close clip ends read the shared _hideFlag
 * and _displayNextValues flags to decide whether to chain the next clip, reopen the panel or
 * deactivate it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Svelto.IoC;

public class HeroBonusesRewardsWidget : MonoBehaviour, IInitialize
{
	[Inject(true)]
	internal Mothership.LevelRewardsController levelRewardsController { private get; set; }

	private void OnDestroy()
	{
		levelRewardsController = null;
	}

	// IInitialize implementation
	public void OnDependenciesInjected()
	{
		// This runs after the injected setter has been filled, so the controller gains a reference
		// to this widget and can drive it through SetValues, Show, ShowNextValues and Hide.
		levelRewardsController.heroBonusesRewardsWidget = this;
	}

	/// <summary>
	/// Starts with an empty handler so that WaitForHideAnimationEnd can invoke it even when nothing
	/// has subscribed.
	/// </summary>
	public event Action onHide = () => { };

	/// <summary>
	/// Requires Show to have run first, because _animation is only assigned there. The flags are
	/// set before anything else so that whichever end-of-clip coroutine is already pending sees a
	/// close request and no pending refresh.
	/// </summary>
	public void Hide()
	{
		_displayNextValues = false;
		_hideFlag = true;

		// If a clip is already playing, it is jumped to its end and the method returns without
		// starting a new clip. The coroutine started for that clip still waits out its original
		// length and then acts on the flags set above.
		if (_animation.IsPlaying(closingAnimationName))
		{
			_animation[closingAnimationName].time = _animation[closingAnimationName].length;
			return;
		}
		if (_animation.IsPlaying(openingAnimationName))
		{
			_animation[openingAnimationName].time = _animation[openingAnimationName].length;
			return;
		}

		PlayHideAnimation();
	}

	/// <summary>
	/// This is the only place _animation is assigned, and it happens after the object is activated.
	/// The stored values are pushed to the labels before the open clip starts.
	/// </summary>
	public void Show()
	{
		_hideFlag = false;
		gameObject.SetActive(true);
		_animation = GetComponent<Animation>();

		UpdateWidgets();
		PlayShowAnimation();
	}

	/// <summary>
	/// Values passed to SetValues beforehand appear only after the panel closes and
	/// WaitForHideAnimationEnd reopens it. While the open clip plays, WaitForShowAnimationEnd sees
	/// the flag at the clip's end and starts the close.
	/// </summary>
	public void ShowNextValues()
	{
		_displayNextValues = true;

		if (_animation.IsPlaying(openingAnimationName))
		{
			_animation[openingAnimationName].time = _animation[openingAnimationName].length;
			return;
		}
		if (_animation.IsPlaying(closingAnimationName))
		{
			_animation[closingAnimationName].time = _animation[closingAnimationName].length;
			return;
		}

		PlayHideAnimation();
	}

	private void PlayHideAnimation()
	{
		Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuOut");
		
		_animation.Play(closingAnimationName);
		StartCoroutine(WaitForHideAnimationEnd(_animation[closingAnimationName].length));
	}

	private void PlayShowAnimation()
	{
		Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuIn");
		
		_animation.Play(openingAnimationName);
		StartCoroutine(WaitForShowAnimationEnd(_animation[openingAnimationName].length));
	}

	/// <summary>
	/// The _isPremium flag picks which column of labels gets ActiveColor and which gets
	/// InactiveColor; both columns always receive their text. With the defaults, the inactive
	/// column is drawn at half brightness.
	/// </summary>
	private void UpdateWidgets()
	{
		if (_isPremium)
		{
			nonPremiumStandAloneRpLabel.color = InactiveColor;
			nonPremiumTpLabel.color = InactiveColor;
			nonPremiumRpLabel.color = InactiveColor;
			nonPremiumHeaderLabel.color = InactiveColor;
			premiumStandAloneRpLabel.color = ActiveColor;
			premiumTpLabel.color = ActiveColor;
			premiumRpLabel.color = ActiveColor;
			premiumHeaderLabel.color = ActiveColor;
		}
		else
		{
			nonPremiumStandAloneRpLabel.color = ActiveColor;
			nonPremiumTpLabel.color = ActiveColor;
			nonPremiumRpLabel.color = ActiveColor;
			nonPremiumHeaderLabel.color = ActiveColor;
			premiumStandAloneRpLabel.color = InactiveColor;
			premiumTpLabel.color = InactiveColor;
			premiumRpLabel.color = InactiveColor;
			premiumHeaderLabel.color = InactiveColor;
		}

		nonPremiumStandAloneRpLabel.text = _nonPremiumStandAloneRpLabelText;
		premiumStandAloneRpLabel.text = _premiumStandAloneRpLabelText;
		nonPremiumTpLabel.text = _nonPremiumTpLabelText;
		premiumTpLabel.text = _premiumTpLabelText;
		tierLabel.text = _tierLabelText;
		nonPremiumRpLabel.text = _nonPremiumRpLabelText;
		premiumRpLabel.text = _premiumRpLabelText;
		otherPremiumPlayersLabel.text = _otherPremiumPlayersLabelText;
	}

	public string openingAnimationName = "Level_HeroBonus_Open";
	public string closingAnimationName = "Level_HeroBonus_Close";
	public Color InactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public Color ActiveColor = new Color(1f, 1f, 1f, 1f);
	
	public UILabel nonPremiumStandAloneRpLabel;
	public UILabel premiumStandAloneRpLabel;
	public UILabel nonPremiumTpLabel;
	public UILabel premiumTpLabel;
	public UILabel tierLabel;
	public UILabel nonPremiumRpLabel;
	public UILabel premiumRpLabel;
	public UILabel otherPremiumPlayersLabel;
	public UILabel otherPremiumPlayersLabelDefault;
	public UILabel nonPremiumHeaderLabel;
	public UILabel premiumHeaderLabel;

	private Animation _animation;

	/// <summary>
	/// Nothing is shown until UpdateWidgets runs during Show or on a reopen, so calling this while
	/// the panel is open changes no label.
	/// </summary>
	public void SetValues(uint nonPremiumStandAloneRp, uint premiumStandAloneRp, uint nonPremiumTp, uint premiumTp, string tierLabel,
		uint nonPremiumRp, uint premiumRp, List<string> otherPremiumPlayers, bool isPremium)
	{
		_isPremium = isPremium;
		_nonPremiumStandAloneRpLabelText = nonPremiumStandAloneRp.ToStringWithSpacing();
		_premiumStandAloneRpLabelText = premiumStandAloneRp.ToStringWithSpacing();
		_nonPremiumTpLabelText = nonPremiumTp.ToStringWithSpacing();
		_premiumTpLabelText = premiumTp.ToStringWithSpacing();
		_tierLabelText = tierLabel;
		_nonPremiumRpLabelText = nonPremiumRp.ToStringWithSpacing();
		_premiumRpLabelText = premiumRp.ToStringWithSpacing();
		// Names are joined with ", ", so ["A","B","C"] becomes "A, B, C". An empty list falls back
		// to whatever text the default label currently holds.
		if (otherPremiumPlayers.Count > 0)
		{
			_otherPremiumPlayersLabelText = string.Empty;
			for (int i = 0; i < otherPremiumPlayers.Count; i++)
			{
				_otherPremiumPlayersLabelText += otherPremiumPlayers[i];
				if (i < otherPremiumPlayers.Count - 1)
				{
					_otherPremiumPlayersLabelText += ", ";
				}
			}
		}
		else
		{
			_otherPremiumPlayersLabelText = otherPremiumPlayersLabelDefault.text;
		}
	}

	public bool IsActive()
	{
		return gameObject.activeSelf;
	}

	/// <summary>
	/// After the close clip, a pending refresh updates the labels and starts the open clip again.
	/// The refresh flag is then cleared, and only a close request deactivates the object and raises
	/// onHide.
	/// </summary>
	private IEnumerator WaitForHideAnimationEnd(float waitTime)
	{
		yield return WaitCache.GetWait(waitTime);
		if (_displayNextValues)
		{
			UpdateWidgets();
			PlayShowAnimation();
		}

		_displayNextValues = false;
		if (_hideFlag)
		{
			gameObject.SetActive(false);
			onHide();
		}
	}

	/// <summary>
	/// After the open clip, a pending refresh or close request immediately starts the close clip,
	/// which chains into WaitForHideAnimationEnd.
	/// </summary>
	private IEnumerator WaitForShowAnimationEnd(float waitTime)
	{
		yield return WaitCache.GetWait(waitTime);
		if (_displayNextValues || _hideFlag)
		{
			PlayHideAnimation();
		}
	}

	private string _nonPremiumStandAloneRpLabelText;
	private string _premiumStandAloneRpLabelText;
	private string _nonPremiumTpLabelText;
	private string _premiumTpLabelText;
	private string _tierLabelText;
	private string _nonPremiumRpLabelText;
	private string _premiumRpLabelText;
	private string _otherPremiumPlayersLabelText;
	private bool _displayNextValues;
	private bool _hideFlag;
	private bool _isPremium;
}
