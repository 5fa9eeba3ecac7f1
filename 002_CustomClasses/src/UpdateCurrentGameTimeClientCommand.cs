/*
 * Starts the client game timer when game time arrives: Execute may submit a latency-corrected
 * network time, then starts the multiplayer timer at the received time and tells the lobby
 * presenter and game start dispatcher that the game began.
 */
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;
using Simulation;

sealed class UpdateCurrentGameTimeClientCommand : ICommand, IInjectableCommand
{
    GameTimeDependency _dependency;

    [Inject(true)]
    public GameTimerUpdaterClient multiplayerGameTimer { private get; set; }

    [Inject(true)]
    public LobbyGameStartPresenter lobbyGameStartPresenter { private get; set; }

    [Inject(true)]
    public GameStartDispatcher gameStartDispatcher { private get; set; }

    [Inject(true)]
    public NetworkTime netTime { private get; set; }

    [Inject(true)]
    public INetworkManager networkManager { private get; set; }

    [Inject(true)]
    public CustomClasses.ReplaySystem.IReplayRecorder replayRecorder { private get; set; }

    public ICommand Inject<T>(T dependency)
    {
        _dependency = dependency as GameTimeDependency;

        return this;
    }

    public void Execute()
    {
        // Adds half the round trip time scaled by 0.001: an RTT of 100 adds 100 * 0.5 * 0.001 =
        // 0.05 to the received network time.
        double time = _dependency.netTime + networkManager.RTT * 0.5f * 0.001f;
        // The time is submitted, and recorded while a replay is recording, only in the simulation
        // state or when the replay compatibility version is below 6410.
        if(WorldSwitching.GetGameState() == GameState.Simulation || CustomClasses.ReplaySystem.ReplayStatic.CompatibilityGameVersion < 6410)
        {
            netTime.Submit(time);
            if(replayRecorder.IsRecording)
            {
                replayRecorder.RecordEvent(new CustomClasses.ReplaySystem.Events.ReplaySetNetworkTimeEvent(time), -1);
            }
        }

        multiplayerGameTimer.Start();
        multiplayerGameTimer.SetCurrentTime(_dependency.time);

        lobbyGameStartPresenter.OnGameStart();
        gameStartDispatcher.OnGameStart();
    }
}
