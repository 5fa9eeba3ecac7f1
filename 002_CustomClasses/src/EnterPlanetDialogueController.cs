/*
 * Drives the enter-planet dialogue. On show, it pushes each battle mode's availability into the
 * view and subscribes to tier, platoon, mode and countdown changes so the view stays current. On
 * hide or framework teardown, it removes those subscriptions. At framework start, it requests the
 * last boss battle times and hands the cooldowns to the matching availability objects. SetView
 * must run first, because with a null view Show and Hide return early. OnUpdateGamemodeDisplayInfo
 * replaces a mode's title, description and icon with addressed strings.
 */
using System;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;
using Utility;
using CustomClasses;
using Mothership;

	/// <summary>
	/// Implements the framework init and destroy hooks and the GUI display contract; the screen
	/// settings below are fixed constants.
	/// </summary>
	internal sealed class EnterPlanetDialogueController : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, Framework.ES.IComponent, IGUIDisplay
	{
		/// <summary>
		/// Starts with an empty handler so the Invoke in Show needs no null check; it is raised
		/// once per Show, after the subscriptions are made.
		/// </summary>
		public event Action OnEnterBattleDialogue = () => { };

        /// <summary>
        /// Null until SetView runs; IsActive, Show and Hide treat null as not shown, while the
        /// setters and change handlers assume it is set.
        /// </summary>
        EnterPlanetDialogue _view;

        /// <summary>
        /// Injected collaborators; each availability object reports one mode's state and raises the
        /// change events this controller subscribes to in Show.
        /// </summary>
        [Inject(true)] public NormalBattleAvailability normalAvailability { private get; set; }
        [Inject(true)] public ChallengeBattleAvailability challengeAvailability { private get; set; }
        [Inject(true)] public MegabossBattleAvailability megaBossAvailability { private get; set; }
        [Inject(true)] public MatchModeAvailability matchModeAvailability { private get; set; }
        [Inject(true)] public ClassicModeAvailability classicModeAvailability { private get; set; }
        [Inject(true)] public RankedBattleTimerLobby rankedBattleTimer   {  private get; set; }
        [Inject(true)] public EnterBattleChecker enterBattleChecker   {  private get; set; }
        [Inject(true)] public HintSystemController hintController   {  private get; set; }
        [Inject(true)] public IServiceRequestFactory serviceFactory   {  private get; set; }
        [Inject(true)] public MegabotData megabotData   {  private get; set; }

        /// <summary>
        /// Fixed display settings read by the GUI system: full-screen top bar, all shortcuts
        /// enabled, blurred background.
        /// </summary>
        public GuiScreens screenType { get { return GuiScreens.EnterPlanetDialogue; } }
        public TopBarStyle topBarStyle { get { return TopBarStyle.FullScreenInterface; } }
        public ShortCutMode shortCutMode { get { return ShortCutMode.AllShortCuts; } }
        public bool isScreenBlurred { get { return true; } }

        public void OnFrameworkInitialized()
        {
            // The answer arrives through OnBattleCooldownsLoaded, which sets cooldowns on the
            // challenge, megaboss and classic availability objects.
            var getBossTierRequest = serviceFactory.Create<IGetLastBossBattleTimeRequest>();
            getBossTierRequest.SetAnswer(new ServiceAnswer<LastBossBattleTimeDependency>(OnBattleCooldownsLoaded));
            getBossTierRequest.Execute();
        }

        public void SetView(EnterPlanetDialogue view)
        {
            _view = view;
            // Without the new singleplayer mode, the view is stored but its widgets are left
            // untouched.
            if (!Config.Current.PracticeMode.UseNewSingleplayerMode)
            {
                return;
            }
            // The texture swap is guarded: a missing parent transform or a failed load is logged,
            // and the label edits below still run.
            try {
                // Without an argument, only active children are searched, unlike
                // OnUpdateGamemodeDisplayInfo, which passes true to include inactive ones.
                var uiTextures = view.GetComponentsInChildren<UITexture>();
                foreach (var uiTexture in uiTextures)
                {
                    // The texture's own name and its parent button's name must both match, and the
                    // bundle must exist before it is loaded.
                    if (uiTexture.gameObject.name == "Texture_Practice"
                    && uiTexture.transform.parent.name == "Button_PracticeMode"
                    && AssetBundleContainer.HasBundle("EnterBattleDialogue_SingleplayerMode"))
                    {
                        uiTexture.mainTexture = AssetBundleContainer.LoadTexture("EnterBattleDialogue_SingleplayerMode");
                    }
                }
            }
            catch (System.Exception e) {
                Utility.Console.LogError(e);
            }
            
            // The label edits sit outside the try, so an exception here propagates to the caller.
            var uiLabels = view.GetComponentsInChildren<UILabel>();
            foreach (var uiLabel in uiLabels)
            {
                if (uiLabel.gameObject.name == "Label_BattleOnline") {
                    uiLabel.text = "BATTLE ARENA";
                }
                else if (uiLabel.gameObject.name == "Label_InfoStrip_BattleOnline") {
                    // Wraps each currency in bracketed colour codes; if the text lacks the exact
                    // phrase "RP and TP", Replace leaves it unchanged.
                    uiLabel.text = uiLabel.text.Replace("RP and TP", "[308d5b]RP[-], [fbbc5e]TP[-] and [4185cf]GC[-]");
                }
            }
        }
        public bool IsActive()
        {
            // False when no view has been set.
            return _view != null && _view.IsActive();
        }

        public GUIShowResult Show()
        {
            // With no view yet, this reports Showed without subscribing, so a later Hide has
            // nothing to remove either.
            if (_view == null)
                return GUIShowResult.Showed;

            _view.Show();
            // Megabot requirements reach the view later, through OnMegabotRequirementsLoaded.
            megabotData.RegisterOnMegabotDataLoaded(OnMegabotRequirementsLoaded);

            // Pushes every mode's current state once; the subscriptions below then keep the view
            // up to date.
            _view.SetBattleOnlineAvailability(normalAvailability.GetBattleAvailability());
            _view.SetChallengeAvailability(challengeAvailability.GetBattleAvailability());
            _view.SetMegabossBattleAvailability(megaBossAvailability.GetBattleAvailability());
            _view.SetClassicModeAvailability(classicModeAvailability.GetBattleAvailability());
            _view.SetMatchModeAvailability(matchModeAvailability.GetBattleAvailability());


            // Tier lock and platoon tier changes share one handler per mode, since both only
            // re-read GetBattleAvailability.
            normalAvailability.onTierLockChanged += OnCanPlayNormalChanged;
            normalAvailability.onPlatoonTierChanged += OnCanPlayNormalChanged;

            challengeAvailability.onTierLockChanged += OnCanPlayChallengeChanged;
            challengeAvailability.onPlatoonTierChanged += OnCanPlayChallengeChanged;

            // Challenge, megaboss and classic also refresh on mode changes and forward their
            // countdown seconds; normal and match mode subscribe to neither.
            challengeAvailability.RegisterOnModeChanged(OnCanPlayChallengeChanged);
            challengeAvailability.RegisterOnSecondsChanged(OnChallengeSecondsChanged); 

            megaBossAvailability.onTierLockChanged += OnCanPlayMegaBossChanged;
            megaBossAvailability.onPlatoonTierChanged += OnCanPlayMegaBossChanged;
            megaBossAvailability.RegisterOnModeChanged(OnCanPlayMegaBossChanged);
            megaBossAvailability.RegisterOnSecondsChanged(OnMegaBossSecondsChanged); 

            classicModeAvailability.onTierLockChanged += OnCanPlayClassicModeChanged;
            classicModeAvailability.onPlatoonTierChanged += OnCanPlayClassicModeChanged;
            classicModeAvailability.RegisterOnModeChanged(OnCanPlayClassicModeChanged);
            classicModeAvailability.RegisterOnSecondsChanged(OnClassicSecondsChanged);

            matchModeAvailability.onTierLockChanged += OnCanPlayMatchModeChanged;
            matchModeAvailability.onPlatoonTierChanged += OnCanPlayMatchModeChanged;

            // A ranked switch refreshes normal, challenge and megaboss together in
            // OnRankedModeChanged.
            rankedBattleTimer.onModeChanged += OnRankedModeChanged;
            rankedBattleTimer.onSecondsChanged += OnRankedSecondsChanged;

            // Listeners run only after the view is populated and subscribed.
            OnEnterBattleDialogue.Invoke();
            hintController.ConditionCompleted(HintType.EnterTabMenu);

            return GUIShowResult.Showed;
        }

        public bool Hide()
        {
            if (_view == null)
                return true;

            _view.Hide();

            // Mirrors the subscriptions in Show; every handler added there must be removed here,
            // or it keeps firing into a hidden view.
            normalAvailability.onTierLockChanged -= OnCanPlayNormalChanged;
            normalAvailability.onPlatoonTierChanged -= OnCanPlayNormalChanged;

            challengeAvailability.onTierLockChanged -= OnCanPlayChallengeChanged;
            challengeAvailability.onPlatoonTierChanged -= OnCanPlayChallengeChanged;
            challengeAvailability.UnregisterOnModeChanged(OnCanPlayChallengeChanged);
            challengeAvailability.UnregisterOnSecondsChanged(OnChallengeSecondsChanged); 

            megaBossAvailability.onTierLockChanged -= OnCanPlayMegaBossChanged;
            megaBossAvailability.onPlatoonTierChanged -= OnCanPlayMegaBossChanged;
            megaBossAvailability.UnregisterOnModeChanged(OnCanPlayMegaBossChanged);
            megaBossAvailability.UnregisterOnSecondsChanged(OnMegaBossSecondsChanged);

            rankedBattleTimer.onModeChanged -= OnRankedModeChanged;
            rankedBattleTimer.onSecondsChanged -= OnRankedSecondsChanged;

            classicModeAvailability.onTierLockChanged -= OnCanPlayClassicModeChanged;
            classicModeAvailability.onPlatoonTierChanged -= OnCanPlayClassicModeChanged;
            classicModeAvailability.UnregisterOnModeChanged(OnCanPlayClassicModeChanged);
            classicModeAvailability.UnregisterOnSecondsChanged(OnClassicSecondsChanged);

            matchModeAvailability.onTierLockChanged -= OnCanPlayMatchModeChanged;
            matchModeAvailability.onPlatoonTierChanged -= OnCanPlayMatchModeChanged;

            return true;
        }

        public void OnFrameworkDestroyed() {
            // Makes the same removals as Hide, for teardown while the dialogue is still shown;
            // removing a handler that was never added does nothing for C# events.
            normalAvailability.onTierLockChanged -= OnCanPlayNormalChanged;
            normalAvailability.onPlatoonTierChanged -= OnCanPlayNormalChanged;

            challengeAvailability.onTierLockChanged -= OnCanPlayChallengeChanged;
            challengeAvailability.onPlatoonTierChanged -= OnCanPlayChallengeChanged;
            challengeAvailability.UnregisterOnModeChanged(OnCanPlayChallengeChanged);
            challengeAvailability.UnregisterOnSecondsChanged(OnChallengeSecondsChanged); 

            megaBossAvailability.onTierLockChanged -= OnCanPlayMegaBossChanged;
            megaBossAvailability.onPlatoonTierChanged -= OnCanPlayMegaBossChanged;
            megaBossAvailability.UnregisterOnModeChanged(OnCanPlayMegaBossChanged);
            megaBossAvailability.UnregisterOnSecondsChanged(OnMegaBossSecondsChanged); 

            rankedBattleTimer.onModeChanged -= OnRankedModeChanged;
            rankedBattleTimer.onSecondsChanged -= OnRankedSecondsChanged;

            classicModeAvailability.onTierLockChanged -= OnCanPlayClassicModeChanged;
            classicModeAvailability.onPlatoonTierChanged -= OnCanPlayClassicModeChanged;
            classicModeAvailability.UnregisterOnModeChanged(OnCanPlayClassicModeChanged);
            classicModeAvailability.UnregisterOnSecondsChanged(OnClassicSecondsChanged);

            matchModeAvailability.onTierLockChanged -= OnCanPlayMatchModeChanged;
            matchModeAvailability.onPlatoonTierChanged -= OnCanPlayMatchModeChanged;
        }

        /// <summary>
        /// These setters assume SetView has already run.
        /// </summary>
        public void SetMinTierToPlayBoss(uint minTierToPlayBoss)
        {
            _view.SetMinBossTier(minTierToPlayBoss);
        }
        public void SetMatchModeTier(uint matchModeTier)
        {
            _view.SetMatchModeTier(matchModeTier);
        }
        /// <summary>
        /// Boss, megabot and megaboss cooldowns all go to the same total-cooldown setter on the
        /// view.
        /// </summary>
        public void SetBossCooldownTimeSeconds(int cooldownTimeSeconds)
        {
            _view.SetTotalCooldownTime(cooldownTimeSeconds);
        }
        public void SetMegabotCooldownTimeSeconds(int cooldownTimeSeconds)
        {
            _view.SetTotalCooldownTime(cooldownTimeSeconds);
        }
        public void SetMegaBossCooldownTimeSeconds(int cooldownTimeSeconds)
        {
            _view.SetTotalCooldownTime(cooldownTimeSeconds);
        }

        void OnBattleCooldownsLoaded(LastBossBattleTimeDependency dependency)
        {
            // Classic mode takes the megabot cooldown from the dependency.
            challengeAvailability.SetCooldownTime(dependency.challengeCooldown);
            megaBossAvailability.SetCooldownTime(dependency.megabossCooldown);
            classicModeAvailability.SetCooldownTime(dependency.megabotCooldown);
        }

        void OnMegabotRequirementsLoaded(LoadMegabotDataDependency dependency)
        {
            // Passes both the megabot tier and the megaboss CPU to the view.
            _view.SetMegabotRequirements(dependency.megabotTier, dependency.megaBossCpu);
        }

        void OnCanPlayNormalChanged()
        {
            _view.SetBattleOnlineAvailability(normalAvailability.GetBattleAvailability());
        }

        void OnCanPlayChallengeChanged()
        {
            _view.SetChallengeAvailability(challengeAvailability.GetBattleAvailability());
        }

        void OnCanPlayMegaBossChanged()
        {
            _view.SetMegabossBattleAvailability(megaBossAvailability.GetBattleAvailability());
        }

        void OnCanPlayClassicModeChanged()
        {
            _view.SetClassicModeAvailability(classicModeAvailability.GetBattleAvailability());
        }

        void OnCanPlayMatchModeChanged()
        {
            _view.SetMatchModeAvailability(matchModeAvailability.GetBattleAvailability());
        }

        /// <summary>
        /// After updating the ranked flag, re-reads normal, challenge and megaboss availability;
        /// classic and match mode are left as they were.
        /// </summary>
        void OnRankedModeChanged(bool ranked)
        {
            _view.SetRankedAvailable(ranked);
            _view.SetBattleOnlineAvailability(normalAvailability.GetBattleAvailability());
            _view.SetChallengeAvailability(challengeAvailability.GetBattleAvailability());
            _view.SetMegabossBattleAvailability(megaBossAvailability.GetBattleAvailability());
        }

        void OnRankedSecondsChanged(int seconds)
        {
        }

        /// <summary>
        /// Seconds come from the challenge availability countdown and go straight to the view.
        /// </summary>
        void OnChallengeSecondsChanged(int seconds)
        {
            _view.SetChallengeCooldownTime(seconds);
        }

        void OnMegaBossSecondsChanged(int seconds)
        {
            _view.SetMegaBossCooldownTime(seconds);
        }
        void OnClassicSecondsChanged(int seconds)
        {
            _view.SetClassicCooldownTime(seconds);
        }

        /// <summary>
        /// Resolves the title, description and icon path from addressed string ids, then applies
        /// them to the widgets of that mode's button.
        /// </summary>
        internal void OnUpdateGamemodeDisplayInfo(GameModeType type, int titleAddressId, int descriptionAddressId, int iconPathAddressId)
        {
            try {
                var title = AddressedStrings.Get(titleAddressId);
                var description = AddressedStrings.Get(descriptionAddressId);
                var iconPath = AddressedStrings.Get(iconPathAddressId);
            string textureName;
            string buttonName; 
            string buttonLabel;
            string infoStripLabel;
            // Only Battles maps to widget names; any other mode returns without changing anything.
            switch (type)
            {
                case GameModeType.Battles:
                    textureName = "Texture_BattleOnline";
                    buttonName = "Button_BattleMode";
                    buttonLabel = "Label_BattleOnline";
                    infoStripLabel = "Label_InfoStrip_BattleOnline";
                    break;
                default:
                    return;
            }

            // Passing true includes inactive children, so hidden widgets are updated too.
            var uiTextures = _view.GetComponentsInChildren<UITexture>(true);
            foreach (var uiTexture in uiTextures)
            {
                // The icon path doubles as the bundle name; nothing changes if that bundle is
                // absent.
                if (uiTexture.gameObject.name == textureName && uiTexture.transform.parent.name == buttonName && AssetBundleContainer.HasBundle(iconPath))
                {
                    uiTexture.mainTexture = AssetBundleContainer.LoadTexture(iconPath);
                }
            }

            var uiLabels = _view.GetComponentsInChildren<UILabel>(true);
            foreach (var uiLabel in uiLabels)
            {
                // The title goes to the button label and the description to the info strip.
                if (uiLabel.gameObject.name == buttonLabel)
                {
                    uiLabel.text = title;
                } else if (uiLabel.gameObject.name == infoStripLabel)
                {
                    uiLabel.text = description;
                }
            }
            } catch (System.Exception e) {
                // Any failure, including a null view, is logged rather than thrown.
                Utility.Console.LogError(e);
            }
        }
    }
