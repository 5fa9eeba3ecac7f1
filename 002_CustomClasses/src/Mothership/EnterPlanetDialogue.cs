/*
 * Drives the battle-mode selection dialogue. Once dependencies arrive, the injected controller is
 * handed this view and then pushes tier requirements, availability states and cooldown times,
 * which the dialogue forwards to its mode buttons and labels. The dialogue starts hidden. Each
 * Show makes it visible, resets the mode buttons to locked states and records once, in persistent
 * settings, that the battle button has been reached. The total cooldown in the shared info label
 * is built by substituting a number and a unit word into a template string.
 */
using System;
using Fabric;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
	public sealed class EnterPlanetDialogue : MonoBehaviour, IInitialize
	{
		/// <summary>
		/// Tag written to PersistentSettings the first time Show runs; its presence is the only
		/// record kept.
		/// </summary>
		private const string ACCESSED_BATTLE_BUTTON_KEY = "AccessedBattleButton";
        public BattleOnlineButton battleOnlineButton;
		public MatchModeButton matchModeButton;
		public ClassicModeButton classicModeButton;
		public PlatoonChallengeButton challengeButton;
		public MegabossBattleButton megaBossButton;
		public GameObject rankedBattlesOnSign;
		public UILabel cooldownTime;
		public UILabel rankMatchTimeLabel;
		public UILabel cooldownInfoLabel;
		/// <summary>
		/// Placeholder in originalText that FormatTimeString replaces with the computed number.
		/// </summary>
		public string cooldownTimeSymbol;
		/// <summary>
		/// Placeholder in originalText that FormatTimeString replaces with the unit word, plus "s"
		/// for plurals.
		/// </summary>
		public string cooldownUnitSymbol;
		/// <summary>
		/// Template filled by FormatTimeString; string.Replace leaves the text unchanged for any
		/// symbol it does not contain.
		/// </summary>
		public string originalText;
		/// <summary>
		/// Unit words used in the cooldown text; plurals are formed by appending "s" to whatever is
		/// set here.
		/// </summary>
		public string hours = "hour";
		public string minutes = "minute";
		public string seconds = "second";
		/// <summary>
		/// Set by Show and Hide alongside the GameObject's active state; IsActive reads this flag
		/// rather than the GameObject.
		/// </summary>
		private bool _isActive;
		[Inject(Optional = true)]
		internal EnterPlanetDialogueController controller { private get; set; }

		public void OnDependenciesInjected()
		{
			// Hands this view to the controller so it can call the Set... methods; nothing else in
			// this class links the two.
			controller.SetView(this);
		}

		private void Start()
		{
			// Keeps the dialogue hidden from the start until Show is called.
			Hide();
		}

		public void Show()
		{
			_isActive = true;
			gameObject.SetActive(true);
			// Every Show starts from these locked states; the availability setters below replace
			// them with whatever the caller supplies afterwards.
			SetBattleOnlineAvailability(GameModeAvailabilityState.MegaSeatLocked);
			SetClassicModeAvailability(GameModeAvailabilityState.MegaSeatLocked);
			SetChallengeAvailability(GameModeAvailabilityState.CooldownLocked);
			SetMegabossBattleAvailability(GameModeAvailabilityState.CooldownLocked);
			StoreEnterPlanetDialogueShownInPrefs();
		}

		private static void StoreEnterPlanetDialogueShownInPrefs()
		{
			// Saves only when the tag is new, so repeated Show calls do not write settings again.
			if (!PersistentSettings.HasTag(ACCESSED_BATTLE_BUTTON_KEY))
			{
				PersistentSettings.AddTag(ACCESSED_BATTLE_BUTTON_KEY);
				PersistentSettings.Save();
			}
		}

		public void Hide()
		{
			_isActive = false;
			gameObject.SetActive(false);
		}

		public bool IsActive()
		{
			return _isActive;
		}

		public void SetMegabotRequirements(uint megabotTier, uint megaBossCpu)
		{
			// The classic and megaboss buttons both receive the CPU value, while the challenge
			// button receives the tier.
			classicModeButton.SetMegabotCpu(megaBossCpu);
			challengeButton.SetMegabotTier(megabotTier);
			megaBossButton.SetMegaBossCpu(megaBossCpu);
		}

		public void SetMinBossTier(uint minBossTier)
		{
			challengeButton.SetMinBossTier(minBossTier);
		}

		public void SetMatchModeTier(uint matchModeTier)
		{
			matchModeButton.SetMatchModeTier(matchModeTier);
		}

		public void SetBattleOnlineAvailability(GameModeAvailabilityState state)
		{
			battleOnlineButton.SetButtonState(state);
		}

		public void SetClassicModeAvailability(GameModeAvailabilityState state)
		{
			classicModeButton.SetButtonState(state);
		}

		public void SetMatchModeAvailability(GameModeAvailabilityState state)
		{
			matchModeButton.SetButtonState(state);
		}

		public void SetChallengeAvailability(GameModeAvailabilityState state)
		{
			challengeButton.SetButtonState(state);
		}

		public void SetMegabossBattleAvailability(GameModeAvailabilityState state)
		{
			megaBossButton.SetButtonState(state);
		}
		
		public void SetRankedAvailable(bool isAvailable)
		{
		}

		/// <summary>
		/// Sets the seconds for the global cooldown timer
		/// </summary>
		/// <param name="coolDownSeconds">Cool down seconds.</param>
		public void SetTotalCooldownTime(int coolDownSeconds)
		{
			var totalCooldownString = FormatTimeString(coolDownSeconds);
			// Unity's bool test on the label skips the write when no label is assigned or it has
			// been destroyed.
			if (cooldownInfoLabel)
			{
				cooldownInfoLabel.text = totalCooldownString;
			}

		}

		private string FormatTimeString(int coolDownSeconds)
		{
			// Picks the largest non-zero unit, truncating: 7200 gives 2 with "hours", 5400 gives 1
			// "hour", 90 gives 1 "minute", 45 gives 45 "seconds". minutesComputed counts total
			// minutes but is only used when hoursComputed is 0, so it is under 60 there.
			var hoursComputed = coolDownSeconds / 3600;
			var minutesComputed = coolDownSeconds / 60;

			if (hoursComputed > 0)
			{	
				var hoursText = originalText.Replace(cooldownTimeSymbol, hoursComputed.ToString ());
				return hoursText.Replace(cooldownUnitSymbol, hours + (hoursComputed <= 1 ? string.Empty : "s"));
			}
			if (minutesComputed > 0)
			{	
				var minutesText = originalText.Replace(cooldownTimeSymbol, minutesComputed.ToString ());
				return minutesText.Replace(cooldownUnitSymbol, minutes + (minutesComputed <= 1 ? string.Empty : "s"));
			}
			var secondsText = originalText.Replace(cooldownTimeSymbol, coolDownSeconds.ToString ());
			// Values of 1 or less keep the singular unit word.
			return secondsText.Replace(cooldownUnitSymbol, seconds + (coolDownSeconds <= 1 ? string.Empty : "s"));
			

		}

		/// <summary>
		/// Per-mode cooldowns are passed as raw seconds and formatted by the buttons themselves,
		/// unlike the total cooldown above.
		/// </summary>
		public void SetClassicCooldownTime(int seconds)
		{
			classicModeButton.SetCooldownTime(seconds);
		}

		public void SetChallengeCooldownTime(int seconds)
		{
			challengeButton.SetCooldownTime(seconds);
		}

		public void SetMegaBossCooldownTime(int seconds)
		{
			megaBossButton.SetCooldownTime(seconds);
		}

		public void SetRankMatchTime(int seconds)
		{
			if (rankMatchTimeLabel)
			{
			    // Formatting of this time is left to GuiUtilities.FormatTime rather than the
			    // template used for the total cooldown.
			    rankMatchTimeLabel.text = GuiUtilities.FormatTime(seconds);
			}
		}
	}
}
