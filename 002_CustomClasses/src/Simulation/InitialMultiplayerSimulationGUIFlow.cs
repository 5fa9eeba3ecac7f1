/*
 * Runs the multiplayer loading sequence from loading screen to battle HUD. OnDependenciesInjected
 * subscribes to the preloader events and sets up the progress bar on the static loadingScreen.
 * OnFrameworkInitialized then starts the InitialDisplay coroutine, which locks input and waits for
 * the machines (and, in arena-style modes, the team bases) to be preloaded and for the loading
 * view to open. It then calls the connect callback once and waits for the network status to allow
 * hiding the loading screen. After that it destroys the loading screen, shows the lobby start
 * screen and waits for it to close, restores input, adds any boss HUD and raises
 * OnGuiFlowComplete.
 */
namespace Simulation
{
    using CustomClasses;
    using CustomClasses.ReplaySystem;
    using CustomClasses.Utils;
    using Network;
    using Svelto.Command;
    using Svelto.Context;
    using Svelto.IoC;
    using System;
    using System.Collections;
    using UnityEngine;
    using Utility;

    sealed internal class InitialMultiplayerSimulationGUIFlow : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, IInitialize, IInitialSimulationGUIFlow
    {
        private LobbyPlayerListView _lobbyPlayerListView;
        private LobbyProgressBar _lobbyProgressBar;

        /// <summary>
        /// SetupProgressBar and InitialDisplay read components from this object, so it must be
        /// assigned before dependencies are injected; DisableLoadingScreen destroys it.
        /// </summary>
        public static GameObject loadingScreen;

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public LobbyGameStartPresenter lobbyGameStartPresenter { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public ICursorMode cursorMode { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public GUIInputController guiinputController { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public InputController inputController { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public ChatController chatController { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public MachinePreloader machinePreloader { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public IContainer container { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public IGameObjectFactory gameObjectFactory { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public GUIInputController guiInputController { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public ICommandFactory commandFactory { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public NormalModePreloader teamBasePreloader { private get; set; }

        [Inject(optional = true), JetBrains.Annotations.UsedImplicitly]
        public IReplayTicker replayTicker { private get; set; }

        /// <summary>
        /// Starts as an empty delegate so it can be raised without a null check.
        /// </summary>
        public event Action OnGuiFlowComplete = () => { };

        /// <summary>
        /// The stored callback is called at most once by InitialDisplay, which swaps in a no-op
        /// right after calling it.
        /// </summary>
        public void SetConnectToGameServer(Action connectToGameServer)
        {
            _connectToGameServer = connectToGameServer;
        }

        /// <summary>
        /// The preloader subscriptions are made here, so completions that arrive before the
        /// coroutine starts are still recorded in the flags.
        /// </summary>
        public void OnDependenciesInjected()
        {
            machinePreloader.OnAllMachinesPreloaded += OnAllMachinesPreloaded;

            // The team base handler is only hooked up in arena-style modes, which matches the
            // condition in CanConnectToGameServer, so _allTeamBasesBuilt only matters where it can
            // become true.
            if (GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
            {
                teamBasePreloader.OnAllMachinesPreloaded += OnAllTeamBasesPreloaded;
            }

            SetupProgressBar();
        }

        public void OnFrameworkInitialized()
        {
            // TaskRunner advances the coroutine one step at each yield, so each wait loop below
            // checks its condition once per frame.
            TaskRunner.Instance.Run(InitialDisplay());
        }

        public void OnFrameworkDestroyed()
        {
            // Puts back the battle frame rate cap that InitialDisplay raised to 4000 during
            // loading.
            Application.targetFrameRate = Config.Current.Graphics.BattleMaxFPS;

            // If the coroutine reaches its connect step after destruction, it now calls a no-op.
            _connectToGameServer = () => { };

            machinePreloader.OnAllMachinesPreloaded -= OnAllMachinesPreloaded;

            DisableLoadingScreen();
        }

        void OnAllTeamBasesPreloaded()
        {
            _allTeamBasesBuilt = true;
        }

        void OnAllMachinesPreloaded()
        {
            _allMachinesBuilt = true;
        }

        private bool _allMachinesBuilt;
        private bool _allTeamBasesBuilt;

        IEnumerator InitialDisplay()
        {
            // The frame rate cap is lifted while loading and restored in OnFrameworkDestroyed.
            Application.targetFrameRate = 4000;
            guiinputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
            cursorMode.PushFreeMode();
            chatController.SetChatEnabled(false);

            // The list view is injected before the wait loop below polls its IsOpen.
            var loadingView = loadingScreen.GetComponent<LobbyPlayerListView>();
            container.Inject(loadingView);

            while (!CanConnectToGameServer(loadingView))
            {
                yield return null;
            }

            // The bar is filled before connecting because preloading is finished at this point.
            _lobbyProgressBar.Fill();

            _connectToGameServer();
            // Replacing the callback makes any later call do nothing.
            _connectToGameServer = () => { };

            _lobbyProgressBar.SetConnectingToServer();

            // NetworkConnectionStatus is a static flag that is polled each frame until the
            // connection lets the loading screen go.
            while (!NetworkConnectionStatus.ShouldHideLoadingScreen)
            {
                yield return null;
            }

            DisableLoadingScreen();

            // Pushed before the lobby start screen is built, so keys stay blocked while it is
            // shown.
            cursorMode.PushNoKeyInputMode();
            CreateLobbyStartScreen();
            guiinputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
            chatController.SetChatEnabled(true);

            // The replay ticker is only started in playback, after the lobby screen exists.
            if (ReplayManager.Status == ReplayStatus.Playback)
            {
                Utility.Console.SystemLog("attempt start replay ticker");
                replayTicker.StartTicking();
            }

            // Flow completion waits here until the injected presenter reports the lobby screen
            // closed.
            while (!lobbyGameStartPresenter.hasBeenClosed)
            {
                yield return null;
            }

            cursorMode.PopFreeMode();
            cursorMode.PopFreeMode();
            guiinputController.SetShortCutMode(ShortCutMode.AllShortCuts);

            // Only the two boss modes get an extra HUD; every other mode goes straight to
            // completion.
            var gameModeType = WorldSwitching.GetGameModeType();
            if (gameModeType == GameModeType.Boss)
            {
                CreateBossScreen();
            }
            else if (gameModeType == GameModeType.MegaBoss)
            {
                CreateMegaBossScreen();
            }

            OnGuiFlowComplete();
        }

        bool CanConnectToGameServer(LobbyPlayerListView loadingView)
        {
            // Team bases and towers gate the connection in the modes that preload them (the server's
            // spawn events read them). Every mode needs all machines built and the loading view open.
            if (_allMachinesBuilt && (!GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()) || _allTeamBasesBuilt))
            {
                // Reached only when every required preload flag is set; for example, in an
                // arena-style mode with the machines done but the bases still pending, the method
                // returns false without asking the view.
                return loadingView.IsOpen();
            }
            return false;
        }


        /// <summary>
        /// Runs the return-to-mothership-on-error command, then closes any screen and blocks
        /// shortcuts.
        /// </summary>
        void BackToMothership()
        {
            commandFactory.Build<SwitchToMothershipOnErrorCommand>().Execute();
            guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
            guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
        }

        /// <summary>
        /// Called from OnDependenciesInjected, so both preloaders and loadingScreen must already be
        /// in place when it runs.
        /// </summary>
        void SetupProgressBar()
        {
            _lobbyProgressBar = loadingScreen.GetComponent<LobbyProgressBar>();
            container.Inject(_lobbyProgressBar);
            _lobbyProgressBar.Initialise(machinePreloader, teamBasePreloader);
        }

        void DisableLoadingScreen()
        {
            // Both the coroutine and OnFrameworkDestroyed call this; Unity's Destroy removes the
            // object at the end of the frame.
            UnityEngine.Object.Destroy(loadingScreen);
        }

        void CreateLobbyStartScreen()
        {
            // Builds the lobby start screen by prefab name through the injected factory.
            gameObjectFactory.Build("BattleStart");
        }

        void CreateBossScreen()
        {
            gameObjectFactory.Build("HUD_BossBattle");
        }

        void CreateMegaBossScreen()
        {
            gameObjectFactory.Build("HUD_MegaBossBattle");
        }

        /// <summary>
        /// A no-op until SetConnectToGameServer supplies the real callback.
        /// </summary>
        Action _connectToGameServer = () => { };
    }
}
