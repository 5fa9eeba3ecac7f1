/*
 * Drives the battle countdown screen. Show checks that the machine may enter battle, subscribes to
 * the lobby and ranked timers, shows the view and refreshes its panels, then saves and validates
 * the robot before registering in the game lobby; Hide undoes those subscriptions and unregisters.
 * The lobby client pushes queue data through Populate and SetPersonalInfo, which record whether
 * the player is queued as boss or megaboss, and those flags decide which of the megaboss,
 * challenge and ranked panels are visible. A social-event room joined at framework start reports
 * platoon tier changes that close the screen with an error, and a carousel built in the
 * constructor supplies ad textures that Show picks from at random.
 */
using PlayerIOClient;
using SocialServiceLayer;
using Svelto.Context;
using Svelto.IoC;
using System;
using System.Collections.Generic;
using Mothership;
using UnityEngine;

internal sealed class BattleCountdownScreenController : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, Framework.ES.IComponent, IGUIDisplay
{
    private const float LOBBY_PLAYER_REFRESH_TIME = 1f;
    private const int TOTAL_PLAYER_REFRESH_TIME = 3000;
    private BattleCountdownScreen _view;
    private LobbyCarouselController _carousel;
    /// <summary>
    /// Filled by the carousel's texture callback, so it can still be empty when Show runs.
    /// </summary>
    private List<Texture2D> _adTextures = new List<Texture2D>();
    private System.Random _random = new System.Random();
    /// <summary>
    /// Set only by SetPersonalInfo from the player type; the two flags compare against different
    /// enum values, so at most one is true, and either one hides the ranked panel.
    /// </summary>
    private bool _isRegisteredAsMegaBoss;
    private bool _isRegisteredAsBoss;
    
    [Inject(true)]
    public BattleTimerLobby battleTimerLobby { private get; set; }

    [Inject(true)]
    public IRobotTier robotTier { private get; set; }

    [Inject(true)]
    public LobbyClientEditModeUnity lobbyClient { private get; set; }
    
    [Inject(true)]
    public GUIInputController guiInputController { private get; set; }
    
    [Inject(true)]
    public AutoSaveController autoSave { private get; set; }

    [Inject(true)]
    public GenericInfoDisplay infoDisplay { private get; set; }

    [Inject(true)]
    public RankedBattleTimerLobby rankedBattleTimerLobby { private get; set; }

    [Inject(true)]
    public EnterBattleChecker enterBattleChecker { private get; set; }

    [Inject(true)]
    public BossBattle bossBattle { private get; set; }

    [Inject(true)]
    public RobotValidator robotValidator { private get; set; }

    [Inject(true)]
    public ISocialEventHandlerFactory socialEventHandlerFactory { private get; set; }

    [Inject(true)]
    internal DesiredGameMode desiredGameMode { private get; set; }

    public GuiScreens screenType => GuiScreens.BattleCountdown;

    public TopBarStyle topBarStyle => TopBarStyle.TimerHidden;

    public ShortCutMode shortCutMode => ShortCutMode.OnlyEsc;

    public bool isScreenBlurred => true;
    
    /// <summary>
    /// Both events start with an empty handler so they can be invoked without a null check even
    /// when nobody subscribes.
    /// </summary>
    public event Action OnBattleCountdownShown = (() => {});
    
    public event Action OnBattleCountdownHidden = (() => {});
    
    

    /// <summary>
    /// The carousel starts loading here, before injection, and each loaded texture arrives through
    /// OnTextureLoaded.
    /// </summary>
    public BattleCountdownScreenController()
    {
        this._carousel = new LobbyCarouselController(new Action<Texture2D>(this.OnTextureLoaded));
        this._carousel.Initialize();
    }

    /// <summary>
    /// On success the tier-change listener is registered; on failure the PlayerIO error is wrapped
    /// in an Exception and rethrown by OnFailedToConnect.
    /// </summary>
    public void OnFrameworkInitialized() => PlayerIOComms.Instance.CreateJoinSocialEventRoom(new Action<Connection>(this.OnEventWrapperCreated), (Action<PlayerIOError>) (error => this.OnFailedToConnect(new Exception(error.ToString()))), 0, 0);

    public void OnFrameworkDestroyed()
    {
        // The comms singleton can already be gone during shutdown, so handler removal is guarded,
        // while the carousel cleanup and texture clearing always run.
        if (PlayerIOComms.Instance != null)
            PlayerIOComms.Instance.RemoveMessageEventHandler(SocialEventCode.PlatoonTierChanged);
        this._carousel.Deinitialize();
        this._adTextures.Clear();
    }

    private void OnEventWrapperCreated(Connection conn) => this.RegisterListeners();

    private void OnFailedToConnect(Exception exception) => throw exception;

    /// <summary>
    /// The listener ignores the tier value it receives and only triggers OnPlatoonTierChanged.
    /// </summary>
    private void RegisterListeners() => PlayerIOComms.Instance.AddMessageEventHandler<uint>(SocialEventCode.PlatoonTierChanged, this.socialEventHandlerFactory.Create<PlatoonTierChangedEventListener, uint>((Action<uint>) (a => this.OnPlatoonTierChanged())));

    public void SetView(BattleCountdownScreen view) => this._view = view;

    /// <summary>
    /// Dereferences the view, so SetView must run before this or any other view-using member.
    /// </summary>
    public bool IsActive() => this._view.IsActive();

    public GUIShowResult Show()
    {
        // An invalid machine returns early, before any handler is attached, so a later Hide finds
        // the view inactive and removes nothing.
        if (!this.enterBattleChecker.IsMachineValidForBattle())
            return GUIShowResult.NotShowedSlim;
        this.AssignRandomAdTexture();
        // Handlers are attached before the count-up starts and before the panels are refreshed
        // from the current ranked state, so later changes keep reaching the view.
        this.rankedBattleTimerLobby.onModeChanged += new Action<bool>(this.OnModeChanged);
        this.rankedBattleTimerLobby.onSecondsChanged += new Action<int>(this.SetRankedBattleCountdown);
        this.battleTimerLobby.onSecondsChanged += new Action<int>(this.SetTimer);
        this.rankedBattleTimerLobby.onCanPlayRankedBattlesChanged += new Action<bool>(this.OnCanPlayRankedBattlesChanged);
        this.battleTimerLobby.StartCountUp();
        this._view.Show();
        // The change handlers are called once by hand with current values, because the events only
        // report later changes.
        this.OnModeChanged(this.rankedBattleTimerLobby.IsBattleRanked());
        this.OnCanPlayRankedBattlesChanged(this.rankedBattleTimerLobby.CanPlayRankedBattles());
        this.OnBattleCountdownShown();
        // The megaboss panel needs both a megabot and MegaBoss as desired mode; a megabot with
        // desired mode Boss shows the challenge panel instead, and a plain robot with MegaBoss
        // desired shows neither. SetPersonalInfo later overwrites this choice with the registered
        // player type.
        this.robotTier.IsMegabot((Action<bool>) (isMegabot => this.UpdateModePanel(isMegabot && this.desiredGameMode.desiredMode == GameModeType.MegaBoss, this.desiredGameMode.desiredMode == GameModeType.Boss)));
        // Lobby registration happens only after the save completes and the robot passes
        // validation; on a failed validation the GUI input controller is asked to hide this
        // screen.
        this.autoSave.SaveNow((Action) (() => this.robotValidator.ValidateRobot(new Action(this.lobbyClient.RegisterInGame), new Action(this.ManuallyHideScreen))));
        return GUIShowResult.Showed;
    }

    private void UpdateModePanel(bool isMegaBoss, bool isBoss)
    {
        this._view.SetMegaBossPanelVisible(isMegaBoss);
        // The challenge panel is never shown alongside the megaboss panel, even if both flags are
        // true.
        this._view.SetChallengePanelVisible(isBoss && !isMegaBoss);
    }

    public bool Hide()
    {
        // Returning false when the view is already inactive keeps a second Hide from unsubscribing
        // or unregistering twice.
        if (!this._view.IsActive())
            return false;
        // Removing with freshly created delegates works because delegate equality compares target
        // and method.
        this.rankedBattleTimerLobby.onModeChanged -= new Action<bool>(this.OnModeChanged);
        this.battleTimerLobby.onSecondsChanged -= new Action<int>(this.SetTimer);
        this.rankedBattleTimerLobby.onSecondsChanged -= new Action<int>(this.SetRankedBattleCountdown);
        this.rankedBattleTimerLobby.onCanPlayRankedBattlesChanged -= new Action<bool>(this.OnCanPlayRankedBattlesChanged);
        this._view.Hide();
        this.lobbyClient.UnregisterFromGame();
        this.OnBattleCountdownHidden();
        return true;
    }

    private void ManuallyHideScreen() => this.guiInputController.ChangeScreenState(this.screenType, GuiInputType.Hide);

    public void OnCanPlayRankedBattlesChanged(bool canPlayRankedBattles) => this.UpdateIsRanked();

    public void OnModeChanged(bool isRanked) => this.UpdateIsRanked();

    /// <summary>
    /// Example: registered as a normal player, battle ranked and ranked play allowed gives a
    /// visible panel; being registered as boss or megaboss, or failing either ranked check, hides
    /// it.
    /// </summary>
    private void UpdateIsRanked() => this._view.SetRankedPanelVisible(!this._isRegisteredAsMegaBoss && !this._isRegisteredAsBoss && this.rankedBattleTimerLobby.IsBattleRanked() && this.rankedBattleTimerLobby.CanPlayRankedBattles());

    public void Populate(BattleCountdownScreen.LobbyRoomData[] lobbyRoomData) => this._view.Populate(lobbyRoomData);

    /// <summary>
    /// Called with fresh queue data; the registered player type replaces the Show-time megabot
    /// guess for the mode panels, and the ranked panel is re-evaluated with the new flags.
    /// </summary>
    public void SetPersonalInfo(
      int queuePosition,
      int queueLength,
      int averageWaitTime,
      uint myLobbyTier,
      LobbyClientEditModeUnity.LobbyPlayerType myPlayerType)
    {
        this._view.SetQueuePosition(queuePosition);
        this._view.SetQueueLength(queueLength);
        this._view.SetAverageWaitTime(averageWaitTime);
        this._view.SetMyTier(myLobbyTier, myPlayerType);
        this._isRegisteredAsMegaBoss = myPlayerType == LobbyClientEditModeUnity.LobbyPlayerType.MegaBoss;
        this._isRegisteredAsBoss = myPlayerType == LobbyClientEditModeUnity.LobbyPlayerType.Boss;
        this.UpdateModePanel(this._isRegisteredAsMegaBoss, this._isRegisteredAsBoss);
        this.UpdateIsRanked();
    }

    public void CloseWindowWithError(StringCode withError)
    {
        // GuiScreens.None hides every screen before the error dialogue opens.
        this.guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
        this.OnFail(withError);
    }

    public void CloseWindowWithError(StringCode withError, string reason, Action onRetry)
    {
        this.guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
        this.OnFail(withError, reason, onRetry);
    }

    private void OnFail(StringCode errorCode, string reason, Action onRetry) => this.DisplayError(errorCode, reason, onRetry);

    private void OnFail(StringCode errorCode) => this.DisplayError(errorCode);

    private void DisplayError(StringCode errorCode) => this.infoDisplay.ShowInfoDialogue(new GenericErrorData(StringTableBase<StringTable>.Instance.GetTitle(errorCode), StringTableBase<StringTable>.Instance.GetBody(errorCode), "OK", (Action) (() => {})));

    /// <summary>
    /// The reason is appended to the localized body on its own line; OK does nothing, and RETRY
    /// calls onRetry.
    /// </summary>
    private void DisplayError(StringCode errorCode, string reason, Action onRetry) => this.infoDisplay.ShowInfoDialogue(new GenericErrorData(StringTableBase<StringTable>.Instance.GetTitle(errorCode), StringTableBase<StringTable>.Instance.GetBody(errorCode) + " \r\n Reason: " + reason, "OK", "RETRY", (Action) (() => {}), onRetry));

    public void CheckIfMustBeClosed()
    {
        // Only an open screen is closed; otherwise nothing is shown.
        if (!this._view.IsActive())
            return;
        this.guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
        this.OnFail(StringCode.LOBBY_TEMPORARILY_UNAVAILABLE);
    }

    private void SetTimer(int seconds) => this._view.SetCurrentWaitTime(seconds);

    private void SetRankedBattleCountdown(int seconds) => this._view.SetRankedBattleCountdown(seconds);

    private void OnTextureLoaded(Texture2D texture) => this._adTextures.Add(texture);

    private void AssignRandomAdTexture()
    {
        // An empty list is skipped because Random.Next(0) returns 0 and indexing an empty list
        // would throw; otherwise Next(count) picks an index from 0 to count − 1.
        if (this._adTextures.Count == 0)
            return;
        this._view.SetCarouselTexture(this._adTextures[this._random.Next(this._adTextures.Count)]);
    }

    private void OnPlatoonTierChanged()
    {
        // Tier changes while the screen is closed are ignored.
        if (!this.IsActive())
            return;
        this.CloseWindowWithError(StringCode.PLATOON_TIER_CHANGED);
    }
}
