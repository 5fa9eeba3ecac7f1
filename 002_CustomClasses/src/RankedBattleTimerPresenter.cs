/*
 * Decides whether the ranked-battle countdown view is shown and how it is labelled. It reacts to
 * events from the lobby timer, the battle countdown screen and the GUI screen controller. The view
 * registers itself through SetView when it is injected, so _view must be set before any event or
 * framework initialisation arrives. Subscriptions are made on injection and removed on framework
 * destruction. Each event that affects visibility goes through RefreshShowTimer, which recomputes
 * the whole condition each time.
 */
using Mothership;
using Simulation;
using Svelto.Context;
using Svelto.IoC;

internal class RankedBattleTimerPresenter : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, IInitialize
{
    [Inject]
    public RankedBattleTimerLobby rankedBattleTimer { private get; set; }

    [Inject]
    internal BattleCountdownScreenController battleCountdownScreenController { private get; set; }

    [Inject]
    internal IRobotTier robotTier { private get; set; }

    [Inject]
    public GUIInputController inputController { private get; set; }

    private RankedBattleTimerView _view;

    /// <summary>
    /// Starts true, so the timer may show before any countdown-screen event arrives.
    /// </summary>
    private bool _battleCountdownScreenIsHidden = true;

    public void SetView(RankedBattleTimerView view)
    {
        _view = view;
    }

    public void OnDependenciesInjected()
    {
        rankedBattleTimer.onModeChanged += OnModeChanged;
        rankedBattleTimer.onSecondsChanged += OnSecondsChanged;
        rankedBattleTimer.onCanPlayRankedBattlesChanged += OnCanPlayRankedBattlesChanged;
        battleCountdownScreenController.OnBattleCountdownHidden += OnBattleCountdownHidden;
        battleCountdownScreenController.OnBattleCountdownShown += OnBattleCountdownShown;
        inputController.OnScreenStateChange += HandleOnScreenStateChange;
    }

    public void OnFrameworkInitialized()
    {
        Initialise();
    }

    public void OnFrameworkDestroyed()
    {
            rankedBattleTimer.onModeChanged -= OnModeChanged;
            rankedBattleTimer.onSecondsChanged -= OnSecondsChanged;
            rankedBattleTimer.onCanPlayRankedBattlesChanged -= OnCanPlayRankedBattlesChanged;
            battleCountdownScreenController.OnBattleCountdownHidden -= OnBattleCountdownHidden;
            battleCountdownScreenController.OnBattleCountdownShown -= OnBattleCountdownShown;
            inputController.OnScreenStateChange -= HandleOnScreenStateChange;
    }

    private void OnBattleCountdownHidden()
    {
        _battleCountdownScreenIsHidden = true;
        RefreshShowTimer();
    }

    private void OnBattleCountdownShown()
    {
        _battleCountdownScreenIsHidden = false;
        RefreshShowTimer();
    }

    private void Initialise()
    {
            // Ranked colours and text are used only when the battle is ranked and ranked play is
            // allowed; OnModeChanged later uses its event value alone.
            SetRankedModeEnabled(rankedBattleTimer.IsBattleRanked() && rankedBattleTimer.CanPlayRankedBattles());
            RefreshShowTimer();
    }

    private void OnModeChanged(bool isRanked)
    {
        SetRankedModeEnabled(isRanked);
    }

    private void SetRankedModeEnabled(bool isRanked)
    {
        if (isRanked)
        {
            _view.SetRankedColour();
            _view.SetDescription("RANKED BATTLES END IN");
        }
        else
        {
            _view.SetUnrankedColour();
            _view.SetDescription("RANKED BATTLES START IN");
        }
    }

    private void OnSecondsChanged(int seconds)
    {
        _view.SetTime(seconds);
    }

    private void HandleOnScreenStateChange()
    {
            RefreshShowTimer();
    }

    private void OnCanPlayRankedBattlesChanged(bool canPlayRankedBattles)
    {
            RefreshShowTimer();
    }

    private bool ShouldShowTimer()
    {
        var currentScreen = inputController.GetActiveScreen();

        // Visible only when ranked play is allowed, the active screen is None or Chat, and the
        // countdown screen is hidden. For example, on Chat with the countdown shown this returns
        // false and the view hides.
        if (rankedBattleTimer.CanPlayRankedBattles() && (currentScreen == GuiScreens.None || currentScreen == GuiScreens.Chat))
        {
            return _battleCountdownScreenIsHidden;
        }

        return false;
    }

    private void RefreshShowTimer()
    {
        if (ShouldShowTimer())
        {
            _view.Show();
        }
        else
        {
            _view.Hide();
        }
    }
}
