/*
 * Drives the in-battle robot selector screen. On injection it builds and hides the RobotSelector
 * UI, then subscribes to the selector's select and switch-request events and to the dispatcher's
 * switcher status. Selecting a robot only records its id. Requesting a switch compares that id
 * with the local player's active machine; if they differ, it notifies the dispatcher, sends a
 * SwitchMachine event to the server and hides the screen. The latest status flag gates Show, and
 * the screen registers as the Garage GUI screen.
 */
using CustomClasses.UI.RobotSwitching;
using NetworkEvents;
using System;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.Simulation.RobotSwitching
{
    /// <summary>
    /// It listens to the MachineSwitchDispatcher's onSwitcherStatusChanged event.
    /// </summary>
    internal class RobotSelectorControllerSim : IGUIDisplay, Framework.ES.IComponent, IInitialize
    {
        [Inject]
        internal IGameObjectFactory goFactory { get; private set; }

        [Inject]
        internal ICommandFactory commandFactory { get; private set; }

        [Inject]
        internal GUIInputController gui { get; private set; }

        [Inject]
        internal INetworkEventManagerClient eventManagerClient { get; private set; }

        [Inject]
        internal MachinesContainer machinesContainer { get; private set; }

        [Inject]
        internal CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher switchDispatcher { get; private set; }

        [Inject]
        internal PlayerTeamsContainer playerTeamsContainer { get; private set; }

        [Inject]
        internal HintSystemController hints { get; private set; }
        private GameObject _screen;
        private RobotSelector _selector;
        /// <summary>
        /// Stays 0 until the selector reports a choice through SetSelectedRobot.
        /// </summary>
        private int _selectedMachineToSwitchTo = 0;
        /// <summary>
        /// Holds the last status from the dispatcher. It starts false, so Show refuses until a true
        /// status arrives.
        /// </summary>
        private bool _status = false;

        /// <summary>
        /// This is static, so it is shared by every instance; OnDependenciesInjected resets it to
        /// false.
        /// </summary>
        internal static bool isRespawning = false;

        /// <summary>
        /// Must run before Show, Hide or IsActive, because all three use the _screen built here.
        /// </summary>
        public void OnDependenciesInjected()
        {
            _screen = goFactory.Build(AssetBundleContainer.LoadGameObject("RobotSelector", null));
            _selector = _screen.GetComponent<RobotSelector>();
            _screen.SetActive(false);

            _selector.BuildSimulation();


            _selector.OnRequestSwitch += RequestSwitch;
            _selector.OnSelectRobot += SetSelectedRobot;

            switchDispatcher.onSwitcherStatusChanged += HandleSwitcherStatusChanged;

            isRespawning = false;
        }

        private void HandleSwitcherStatusChanged(bool newStatus)
        {
            _status = newStatus;
            // Only a change to false while the screen is visible hides it; a change to true never
            // opens it.
            if (!_status && this.IsActive()) gui.ChangeScreenState(GuiScreens.Garage, GuiInputType.Hide); //hide screen when robot does not meet conditions
        }

        private void SetSelectedRobot(int machineId)
        {
            Utility.Console.LogWarning("Selected machine id: " + machineId);
            _selectedMachineToSwitchTo = machineId;
        }

        private void RequestSwitch()
        {
            Utility.Console.Log($"Player requesting robot switch. machine id: {_selectedMachineToSwitchTo}");

            var currentMachineId = machinesContainer.GetActiveMachineId(TargetType.Player, playerTeamsContainer.localPlayerId);
            // If the chosen machine is already active, nothing is sent and the screen stays open.
            if (currentMachineId == _selectedMachineToSwitchTo)
            {
                Utility.Console.LogWarning($"Switch request canceled - already using machine id {_selectedMachineToSwitchTo}");
                return;
            }

            // Local listeners hear about the request before the server gets it.
            switchDispatcher.OnPlayerRequestSwitchMachine(playerTeamsContainer.localPlayerId, _selectedMachineToSwitchTo);
            // The id is cast to a byte to match the one-byte SwitchMachineRequestDependency
            // payload. It is sent in Riptide's Unreliable mode, so delivery is not guaranteed.
            eventManagerClient.SendEventToServer(NetworkEvent.SwitchMachine,
                                                 new SwitchMachineRequestDependency((byte)_selectedMachineToSwitchTo),
                                                 Riptide.MessageSendMode.Unreliable);
            gui.ChangeScreenState(GuiScreens.Garage, GuiInputType.Hide);
        }

        public GuiScreens screenType
        {
            get
            {
                return GuiScreens.Garage;
            }
        }

        public TopBarStyle topBarStyle
        {
            get
            {
                return TopBarStyle.Default;
            }
        }

        public ShortCutMode shortCutMode
        {
            get
            {
                return ShortCutMode.AllShortCuts;
            }
        }

        public bool isScreenBlurred
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Always returns false after deactivating the screen.
        /// </summary>
        public bool Hide()
        {
            _screen.SetActive(false);
            return false;
        }

        public bool IsActive()
        {
            return _screen.gameObject.activeSelf;
        }

        public GUIShowResult Show()
        {
            // While the status is false, the screen is forced inactive and NotShowed is returned.
            if (!_status)
            {

                _screen.SetActive(false);
                return GUIShowResult.NotShowed;

            }

            PersistentSettings.AddTag("AccessedMultibotsSwitcher");

            _screen.SetActive(true);
            // A failure in the hint system is logged, and the screen still counts as shown.
            try
            {
                hints.ConditionCompleted(HintType.RobotSwitcherShown);
            }catch(Exception ex)
            {
                Utility.Console.LogError(ex);
            }

            return GUIShowResult.Showed;
        }

    }
    
}
