/*
 * Tracks play time in seconds for each game mode. A world-switch handler, attached once
 * dependencies are injected, picks the current mode and resets that mode's counter. Each tick adds
 * the elapsed time to that mode's static total and sends an analytics ping about every six
 * seconds. Until the first switch, the mode stays Building.
 */
using Framework.Tick;
using Svelto.IoC;

sealed class PlayTimeTracker : IInitialize, ITickable
{
    // play time in seconds
    public static float workShopPlayTime { get; private set; }
    public static float multiplayerPlayTime { get; private set; }

    const float _sendPeriod = 6f;

    GameMode gameMode = GameMode.Building;

    float _timeToSend;

    [Inject(true)] public IDispatchWorldSwitching worldSwitch { private get; set; }

    public void OnDependenciesInjected()
    {
        worldSwitch.OnWorldJustSwitched += (x) =>
        {
            if (WorldSwitching.isMothership)
                gameMode = GameMode.Building;
            else if (WorldSwitching.IsMultiplayer())
                gameMode = GameMode.Multiplayer;
            else
                gameMode = GameMode.Singleplayer;

            AnalyticsEvent.BI_StartGameMode(gameMode.ToString());
            switch (gameMode)
            {
                case GameMode.Building:
                    // Any mode other than Building, including Singleplayer, resets the multiplayer
                    // total.
                    workShopPlayTime = 0f;
                    break;
                default:
                    multiplayerPlayTime = 0f;
                    break;
            }
        };
    }

    public void Tick(float deltaTime)
    {
        // Log playtime every few seconds
        _timeToSend += deltaTime;
        if (_timeToSend > _sendPeriod)
        {
            // Subtracting the period instead of zeroing keeps the overshoot, so 6.25s accumulated
            // leaves 0.25s toward the next send.
            _timeToSend -= _sendPeriod;
            AnalyticsEvent.BI_AddToPlayTime(gameMode.ToString());
        }

        // Add play time to respective category
        switch (gameMode)
        {
            case GameMode.Building:
                workShopPlayTime += deltaTime;
                break;
            case GameMode.Multiplayer:
                multiplayerPlayTime += deltaTime;
                break;
        }
    }
}
