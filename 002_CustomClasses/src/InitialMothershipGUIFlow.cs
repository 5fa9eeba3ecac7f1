/*
 * Runs the opening sequence of the mothership scene as a coroutine, started once framework
 * initialization finishes. A loading dialog stays up and keyboard shortcuts stay off while the
 * garage becomes ready and builds its first robot. Level-reward data is fetched, and last-battle
 * score data too when that controller is present. Each wait polls a readiness flag and yields
 * between checks. After the dialog is removed, level rewards, the leaderboard range and pending
 * profile notifications are shown in turn. Then shortcuts return, invite managers and subscribers
 * hear that the flow is done, and unless a replay exits, singleplayer auto-load runs and the lobby
 * connects.
 */
using System;
using System.Collections;
using Mothership;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using Utility;
using Console = Utility.Console;
using CustomClasses.ReplaySystem;

sealed class InitialMothershipGUIFlow : IWaitForFrameworkInitialization
{
    GameObject _loadingScreen;

    [Inject(true)]
    internal LevelRewardsController levelRewards { private get; set; }
    [Inject(true)]
    internal GaragePresenter garage { private get; set; }
    [Inject(true)]
    internal IGameObjectFactory gofactory { private get; set; }
    [Inject(true)]
    internal ICursorMode cursorMode { private get; set; }
    [Inject(true)]
    internal GUIInputController inputController { private get; set; }
    [Inject(true)]
    internal PlatoonInviteManager platoonInviteManager { private get; set; }
    [Inject(true)]
    internal FriendInviteManager friendInviteManager { private get; set; }
    [Inject(true)]
    internal LastBattleScoreController lastBattleScore { private get; set; }
    [Inject(true)]
    internal ProfileUpdateNotification profileUpdater { private get; set; }
    [Inject(true)]
    internal ReplayManager replayManager { private get; set; }
    [Inject(true)]
    internal LobbyClientEditModeUnity lobby { private get; set; }
    [Inject(true)]
    internal ICommandFactory commandFactory { private get; set; }
    public void OnFrameworkInitialized()
    {
        // The flow is handed to the task runner, so this callback returns at once while the waits
        // below span many frames.
        TaskRunner.Instance.Run(InitialDisplay());
    }

    IEnumerator InitialDisplay()
    {
        EnableLoadingScreen();
        // This stays true until every popup below has finished.
        garage.externalLoadingCurrentlyHappening = true;
        inputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
        while (!garage.isReady)
        {
            yield return null;
        }
        garage.BuildInitialRobot(); 
        while (garage.isBuildingRobot)
        {
            yield return null;
        }
        levelRewards.RequestData();
        while (!levelRewards.isReady)
        {
            yield return null;
        }
        // The last-battle score controller may be null; if so, both of its steps are skipped.
        if (this.lastBattleScore != null)
        {
            this.lastBattleScore.RequestData();
            while (!this.lastBattleScore.isReady)
            {
                yield return null;
            }
        }
        // The dialog goes before the reward popup, and this also pops the free cursor mode pushed
        // when the dialog was built.
        DisableLoadingScreen();
        levelRewards.ShowLevelRewards();
        while (levelRewards.IsActive())
        {
            yield return null;
        }
        if (this.lastBattleScore != null)
        {
            this.lastBattleScore.ShowNewRangeInLeaderboards();
            while (!this.lastBattleScore.isReady)
            {
                yield return null;
            }
        }
        // Each call may show one more notification; after it becomes ready the call repeats, until
        // it returns false.
        while (this.profileUpdater.ShowPendingNotification())
        {
            while (!this.profileUpdater.isReady)
            {
                yield return null;
            }
        }
        garage.externalLoadingCurrentlyHappening = false;
        inputController.SetShortCutMode(ShortCutMode.AllShortCuts);
        this.platoonInviteManager.MothershipFlowCompleted();
        this.friendInviteManager.MothershipFlowCompleted();
        // A throwing subscriber is only logged, so the replay check and lobby connection still
        // run.
        try
        {
            OnMothershipFlowCompleted();
        }
        catch (Exception ex)
        
        {
            Console.LogError(ex);
        }
        bool didReplayExit = false;
        replayManager.OnMothershipLoaded(out didReplayExit);
        if(didReplayExit == false)
        {
            commandFactory.Build<TryLoadAutoSingleplayerCommand>().Execute();
            this.lobby.Connect();
        }
    }
    /// <summary>
    /// The empty default delegate lets the event be invoked with no subscribers and no null check.
    /// </summary>
    public event Action OnMothershipFlowCompleted = delegate { };
    void EnableLoadingScreen()
    {
        _loadingScreen = gofactory.Build(Prefabs.GenericLoadingDialog);
        _loadingScreen.name = "InitialGUIFlowLoadingScreen";
        _loadingScreen.SetActive(true);
        // This push must stay balanced by the pop in DisableLoadingScreen.
        cursorMode.PushFreeMode();
    }

    void DisableLoadingScreen()
    {
        cursorMode.PopFreeMode();
        MonoBehaviour.Destroy(_loadingScreen);
    }
}
