using System;
using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using Services.Web;
using CustomClasses.Common.GUI;
using CustomClasses.UI;
using UnityEngine;

namespace Mothership {
	/// <summary>
	/// Controls the last game earned rewards within the LevelReward screen
	/// </summary>
	internal sealed class LevelRewardsController : IWaitForFrameworkDestruction, Framework.ES.IComponent, IGUIDisplay {

		// Prototype Setup:
		public LevelRewardsWidget levelRewardsWidget;

		[Inject(true)]
		public GUIInputController guiInputController {private get; set;}

		[Inject(true)]
		public FirstVictoryBonusController firstVictoryBonusController {private get; set;}

		[Inject(true)]
		public Svelto.ServiceLayer.IServiceRequestFactory serviceFactory {private get; set;}

		[Inject(true)]
		public IWallet wallet
		{private get; set;}

		[Inject(true)]
		public PremiumMembership premiumMembership
		{private get; set;}

		[Inject(true)]
		public IRobotTier robotTier
		{private get; set;}

		[Inject(true)]
		public TechPointBalance tpBalance 
		{private get; set;}

		[Inject(true)]
		internal IPlayerLevel playerLevel {private get; set;}

		[Inject(true)]
		internal ITotalRPEarned totalRPEarned {private get; set;}

		private bool _lastGameRewardLoaded = false;
		private LastGameAwardedBonusesData _lastGameBonusesData = null;
		private GalaxyCashEarnedScreen galaxyCashDisplay;

		// Hero Bonus Items:
		public HeroBonusesRewardsWidget	heroBonusesRewardsWidget{ get; set;}
		private int _currentHeroBonusPageIndex = 0;
		private int activeView = 0;
		private bool _nextShowGc = false;
		private uint preGc;//The GC the player had before the level finished.

		/// <summary>
		/// Get the screen type. Not used but must be implemented
		/// </summary>
		/// <value>The type of the screen.</value>
		public GuiScreens screenType { 
			get{ return GuiScreens.LevelRewards; } 
		}
		public TopBarStyle topBarStyle { 
			get{ return TopBarStyle.OffScreen; }
		}
		public ShortCutMode shortCutMode { 
			get{ return ShortCutMode.AnyKeyClear; }
		}

		public bool isScreenBlurred { 
			get{ return true; }
		}

		// Whether or not the data is downloaded and ready to display:
		public bool isReady { 
			get { return this.levelRewardsWidget != null && this._lastGameRewardLoaded; }
		}

		/// <summary>
		/// Get the Wallet Balance and then kickstart the process.
		/// </summary>
		public void RequestData() {
			// The wallet balance is fetched first so the premium-currency amount held before the
			// battle is known; the last-game bonus request is only sent once it arrives.
			var request = this.serviceFactory.Create<ILoadWalletRequest, bool>(false).SetAnswer(new ServiceAnswer<uint[]>
			(
				OnBalanceLoaded,
				OnLoadFailed));
			request.Execute();
		}

		private void OnBalanceLoaded(uint[] obj) {
			// Index 1 of the balance array is taken as the galaxy cash held before the battle; the
			// earned amount shown later is the new total minus this.
			preGc = obj[1];
			ILoadLastGameBonusRequest last = this.serviceFactory.Create<ILoadLastGameBonusRequest>();
			last.SetAnswer(new ServiceAnswer<LastGameAwardedBonusesData>
			(
				OnLoadSuccess,
				OnLoadFailed));
			last.Execute();
		}

		// Do cleanup:
		public void OnFrameworkDestroyed() {
			this.levelRewardsWidget = null;
			this.heroBonusesRewardsWidget = null;
		}
		
		/// <summary>
		/// Verify the data - if sets self to loaded so the level can proceed. Can be extended as needed. 
		/// </summary>
		/// <param name="lastGameBonusesData">Last game bonuses data.</param>
		private void OnLoadSuccess (LastGameAwardedBonusesData lastGameBonusesData) {
			_lastGameBonusesData = lastGameBonusesData;
			
			// Reported before the balances are updated, using the tier and subscription state as
			// they stand on arrival.
			AnalyticsEvent.BI_AwardTotalBonus(_lastGameBonusesData.totalRPAward, robotTier.currentTier, premiumMembership.hasSubscription);
			
			// Galaxy cash is only overwritten when the server flags it as changed; otherwise only
			// RP is set, so the local cash value is left as is.
			if (!lastGameBonusesData.updateGC) {
				this.wallet.SetRPBalance(lastGameBonusesData.newRp);
			} else {
				this.wallet.SetBalance(new Balance(lastGameBonusesData.newRp, lastGameBonusesData.newGalaxyCash));
			}

			tpBalance.UpdateTechPointsFromServer(lastGameBonusesData.totalTPAfterBonus);
			playerLevel.UpdatePlayerLevel(_lastGameBonusesData.playerLevel);
			totalRPEarned.UpdateTotalRPEarned(_lastGameBonusesData.playerTotalLevelPoints);
			
			// Set last so isReady turns true only after wallet, tech points, level and total RP
			// have all been updated.
			_lastGameRewardLoaded = true;
		}

		private void OnLoadFailed(ServiceBehaviour behaviour) {
			// A failed load still counts as loaded so the screen flow can proceed; the empty bonus
			// data stands in for the result and the error window is shown.
			this._lastGameRewardLoaded = true;
			this._lastGameBonusesData = null;
			this._lastGameBonusesData = new LastGameAwardedBonusesData();
			ErrorWindow.ShowStandardErrorWindow(behaviour);
		}

		public void ShowLevelRewards() {
			//do not show earned rewards screen, if no RP or TP has been earned
			if (_lastGameBonusesData.firstWin)
				firstVictoryBonusController.OnFirstVictoryAwarded();
			// The summary screen opens only if some RP or TP was earned, including first-win
			// rewards; with none, it goes straight to the hero bonus view if there are hero
			// bonuses, and otherwise nothing is shown.
			if (_lastGameBonusesData.totalRPAward != 0 || _lastGameBonusesData.tp != 0 || _lastGameBonusesData.firstWinRPReward != 0 || _lastGameBonusesData.firstWinTPReward != 0) {
				this.levelRewardsWidget.SetValues(
					this._lastGameBonusesData.result, 
					this._lastGameBonusesData.totalRPAward, 
					this._lastGameBonusesData.destroyedCubesCPU,
					this._lastGameBonusesData.healedCubesCPU,
					this._lastGameBonusesData.defendCPU,
					this._lastGameBonusesData.protectionCPU,
					this._lastGameBonusesData.killCount,
					this._lastGameBonusesData.assistCount,
					this._lastGameBonusesData.healingAssistCount,
					this._lastGameBonusesData.scoutingCount, 
					this._lastGameBonusesData.spottingCount,
					this._lastGameBonusesData.baseCaptureCount,
					this._lastGameBonusesData.underdogBonus,
					this._lastGameBonusesData.tp, 
					this._lastGameBonusesData.firstWin,
					this._lastGameBonusesData.wasRanked,
					this._lastGameBonusesData.premiumPlayersInGame, 
					this.robotTier.GetRobotTierStringShort(),
					this._lastGameBonusesData.destroyedProtoniumCpu,
					this._lastGameBonusesData.gameModeType
				);

				this.guiInputController.ChangeScreenState(GuiScreens.LevelRewards, GuiInputType.Show);
			}
			else if (_lastGameBonusesData.heroBonuses.Count > 0) {
				// Moving activeView to 1 makes Show skip the summary and open the hero bonus pages
				// directly.
				activeView++;
				this.guiInputController.ChangeScreenState(GuiScreens.LevelRewards, GuiInputType.Show);
			}
			
			AnalyticsEvent.BI_KillChain(_lastGameBonusesData.killChainBonus);
			AnalyticsEvent.BI_WinBonus(_lastGameBonusesData.winBonus);
		}
		
		public GUIShowResult Show() {
			// The galaxy cash overlay is only created the first time; once it exists the flag is
			// cleared and the normal views are shown instead.
			if (this._nextShowGc) {
				//Only show a Galaxy Cash GUI when this flag has been set to true.
				//Use this.ShowGalaxyCash() to set the flag then show this GUI.
				//If the overlay is null, instantiate it. This is the same process as other GUIs.
				if (this.galaxyCashDisplay == null && UIPrefabs.uiGcPrefab != null) {
					GameObject go = UnityEngine.Object.Instantiate(UIPrefabs.uiGcPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					this.galaxyCashDisplay = go.GetComponent<GalaxyCashEarnedScreen>();

					this.galaxyCashDisplay.OnHide += OnHideGalaxyCashDisplay;
				
					//Get the amount to display via subtracting the new total from the actual value.
					this.galaxyCashDisplay.Show((int)(this._lastGameBonusesData.newGalaxyCash - this.preGc));
					// Returns before the summary or hero views so only the overlay shows on this
					// pass.
					return GUIShowResult.Showed;
				} else {
					this._nextShowGc = false;
				}
			}
			
			//If there is no GC to show, show the standard last game screen.
			if (this.activeView == 0) {
				this.levelRewardsWidget.PlayShowAnimations();
			}else{
				this.levelRewardsWidget.Hide();
				this.ShowHeroBonusesScreen();
			}
			return GUIShowResult.Showed;
		}
		
		private void OnHideGalaxyCashDisplay () {
			this.galaxyCashDisplay.OnHide -= OnHideGalaxyCashDisplay;
			this.guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
		}

		public bool Hide() {
			//If a galaxy cash screen is active, close it instead
			if (IsGcScreenActive())
			{
				this.galaxyCashDisplay.Hide();
				// Always false: closing is handled through animation and hide callbacks that
				// change the screen state themselves.
				return false;
			}

			if (this.activeView == 0) {
				this.levelRewardsWidget.PlayHideAimations(HandleOnCurrentGameSummaryScreenHideAnimationEnd);
			} else if (this.activeView == 1) {
				// Each close advances one hero bonus page; after the last page the widget hides
				// and HandleHeroBonusesScreenHide decides what comes next.
				if (_currentHeroBonusPageIndex < _lastGameBonusesData.heroBonuses.Count - 1) {
					_currentHeroBonusPageIndex += 1;

					var data = _lastGameBonusesData.heroBonuses[_currentHeroBonusPageIndex];

					this.SetHeroBonusValues(data);
					this.heroBonusesRewardsWidget.ShowNextValues();
				} else {
					// Subscribed just before hiding and removed in the handler, so it fires once
					// per close.
					this.heroBonusesRewardsWidget.onHide += HandleHeroBonusesScreenHide;
					this.heroBonusesRewardsWidget.Hide();
					}
			}

			return false;
		}

		/// <summary>
		/// Show the galaxy cash screen. 
		/// </summary>
		public void ShowGalaxyCash() {
			this._nextShowGc = true;
			//Show the screen.
			this.guiInputController.ChangeScreenState(GuiScreens.LevelRewards, GuiInputType.Show);
		}

		// Verifies whether the screen is active or not, so that you can wait till it hides
		// to perform any actions:
		public bool IsActive() {
			return this.levelRewardsWidget.IsActive() || this.heroBonusesRewardsWidget.IsActive() || this.IsGcScreenActive();
		}

		public bool IsGcScreenActive () {
			return this.galaxyCashDisplay != null && this.galaxyCashDisplay.IsActive();
		}

		private void HandleHeroBonusesScreenHide() {
			this.heroBonusesRewardsWidget.onHide -= HandleHeroBonusesScreenHide;
			//If there are GC anywhere in this result AND the GC display has not been created, show the display after this screen closes.
			//Else, if the GC display is not null, the player is coming from GC and needs to return to the Battle Ended screen.
			if (this._lastGameBonusesData.updateGC && this.galaxyCashDisplay == null)
				this.ShowGalaxyCash();
			else
				this.guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
        }

		/// <summary>
		/// When the current game summary screen is closed and the hide animation is complete this gets called so I can reset the view and show the hero bonus screen if there is some.
		/// </summary>
		private void HandleOnCurrentGameSummaryScreenHideAnimationEnd()
		{
			this.levelRewardsWidget.Hide();
			// Order after the summary: hero bonus pages, then galaxy cash if it changed, otherwise
			// close.
			if (_lastGameBonusesData.heroBonuses.Count > 0) {
				activeView++;
				this.ShowHeroBonusesScreen();
			} else if (_lastGameBonusesData.updateGC) {
				this.ShowGalaxyCash();
			} else {
				this.guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
			}
		}

		/// <summary>
		/// Display the hero bonus stuff.
		/// </summary>
		/// <param name="heroBonusEntryData">Hero bonus entry data.</param>
		private void SetHeroBonusValues(HeroBonusEntryData heroBonusEntryData) {

			string myPlayerName = PlayerIOUtility.Instance.MyPlayerName;
			// The local player counts as premium when their name is in the entry's premium list.
			bool myPlayerPremium = heroBonusEntryData.premiumPlayers.Contains(myPlayerName);

			//Local player bonus.
			float myPlayerBonus = 1f;

			//Non-Local player bonus.
			float premiumPlayerBonus = 1f + (premiumMembership.premiumPercBonus * 0.01f);

			//If the local player is premium, update the bonus to include their premium bonus.
			if (myPlayerPremium) {
				myPlayerBonus = premiumPlayerBonus;
			}

			//Local player TP bonus.
			float otherPlayersBonus = GetExtraBonusMultiplier(heroBonusEntryData.premiumPlayers.Count, myPlayerPremium,
			                                                  premiumMembership.premiumPercBonusOtherPlayers, premiumMembership.limitForNonPremiumPlayers);

			//Total bonus the player should have.
			float totalBaseBonus = heroBonusEntryData.bonusAmount / (myPlayerBonus * otherPlayersBonus);
			float totalPremiumBonus = totalBaseBonus * premiumPlayerBonus;

			//Bonuses that the player will recive from the server.
			float serverBaseTPBonus = heroBonusEntryData.bonusTP / myPlayerBonus;
			float serverPremiumTPBonus = serverBaseTPBonus * premiumPlayerBonus;

			float serverBaseRPBonus = heroBonusEntryData.bonusAmount / myPlayerBonus;
			float serverPremiumRPBonus = serverBaseRPBonus * premiumPlayerBonus;

			//Remove ourself from the list.
			heroBonusEntryData.premiumPlayers.Remove(myPlayerName);

			this.heroBonusesRewardsWidget.SetValues(
				(uint)Math.Round(totalBaseBonus), 
				(uint)Math.Round(totalPremiumBonus), 
				(uint)Math.Round(serverBaseTPBonus), 
				(uint)Math.Round(serverPremiumTPBonus), 
				RobotTier.GetRobotTierStringShort(heroBonusEntryData.tier), 
				(uint)Math.Round(serverBaseRPBonus), 
				(uint)Math.Round(serverPremiumRPBonus), 
				heroBonusEntryData.premiumPlayers,
				myPlayerPremium);
		}

		private void ShowHeroBonusesScreen() {
			this.SetHeroBonusValues(_lastGameBonusesData.heroBonuses[_currentHeroBonusPageIndex]);
			this.heroBonusesRewardsWidget.Show();
		}

		// Makes approximate sense. it actually doesn't because the player could have left by this stage, but we can't be 'that' accurate.
		private float GetExtraBonusMultiplier(int premiumPlayersCount, bool amIPremium, int otherPlayersExtraBonus, int extraBonusLimit) {
			// Each other premium player adds the percentage. For example, 3 × 5 gives 15, a
			// multiplier of 1.15. Non-premium players are capped at extraBonusLimit.
			int bonus = otherPlayersExtraBonus * premiumPlayersCount;

			//Limit the bonus if the player is not premium.
			if (!amIPremium)
				bonus = Math.Min(bonus, extraBonusLimit);

			return 1 + (bonus * 0.01f);
		}

	}
}
