/*
 * Runs the singleplayer start flow, which has no loading screen or lobby. It raises the frame rate
 * cap while machines preload and subscribes to the machine preloader and to the spawn dispatcher.
 * When preloading completes, it restores the cap, calls the connect callback once and raises
 * OnGuiFlowComplete. Separately, it unlocks all shortcuts when the local player's machine spawns
 * in.
 */
namespace Simulation
{
    using Svelto.Command;
    using Svelto.Context;
    using Svelto.IoC;
    using System;
    using UnityEngine;

    sealed internal class InitialSingleplayerSimulationGUIFlow : IWaitForFrameworkDestruction, IInitialize, IInitialSimulationGUIFlow
    {
        /// <summary>
        /// An event field, so SetConnectToGameServer replaces the whole invocation list rather than
        /// adding to it.
        /// </summary>
        event Action _connectToGameServer = () => { };
        private bool _allMachinesPreloaded;

        [Inject(optional = true)]
        internal GUIInputController guiInputController { private get; set; }

        [Inject(optional = true)]
        internal MachineSpawnDispatcher dispatcher { private get; set; }

        [Inject(optional = true)]
        internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(optional = true)]
        internal MachinePreloader machinePreloader { private get; set; }

        [Inject(optional = true)]
        internal ICommandFactory commandFactory { private get; set; }

        public event Action OnGuiFlowComplete = () => { };

        public void SetConnectToGameServer(Action connectToGameServer)
        {
            _connectToGameServer = connectToGameServer;
        }

        public void OnDependenciesInjected()
        {
            // The cap is lifted during preloading and restored in HandleOnAllMachinesPreloaded or
            // OnFrameworkDestroyed, whichever runs first.
            Application.targetFrameRate = 4000;
            machinePreloader.OnAllMachinesPreloaded += HandleOnAllMachinesPreloaded;
            dispatcher.onSpawnedIn += HandleonSpawnedIn;
        }

        public void OnFrameworkDestroyed()
        {
            Application.targetFrameRate = Config.Current.Graphics.BattleMaxFPS;
            machinePreloader.OnAllMachinesPreloaded -= HandleOnAllMachinesPreloaded;

            _connectToGameServer = () => { };
            // Resetting both delegates drops every external subscriber, so nothing fires after
            // teardown.
            OnGuiFlowComplete = () => { };
        }

        void HandleonSpawnedIn(SpawnInParamaters data)
        {
            // Spawn events for other players are ignored; only the local player's spawn unlocks
            // shortcuts.
            if (playerTeamsContainer.IsMe(data.playerId, TargetType.Player))
            {
                guiInputController.SetShortCutMode(ShortCutMode.AllShortCuts);
            }
        }

        void HandleOnAllMachinesPreloaded()
        {
            Application.targetFrameRate = Config.Current.Graphics.BattleMaxFPS;
            // The handler removes itself, so the connect and completion steps run once per
            // subscription.
            machinePreloader.OnAllMachinesPreloaded -= HandleOnAllMachinesPreloaded;

            _allMachinesPreloaded = true;

            if (IsInitialized())
            {
                _connectToGameServer();
                // Swapped for a no-op so a repeated call cannot reconnect.
                _connectToGameServer = () => { };

                OnGuiFlowComplete();
            }
        }

        bool IsInitialized()
        {
            return _allMachinesPreloaded;
        }
    }
}
