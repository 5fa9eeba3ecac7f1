/*
 * The in-battle side of the robot selector. Once dependencies are injected it finds the
 * RobotSelector on the same object and subscribes to it and to the MachineSwitchDispatcher.
 * Picking a robot enables the confirmation button. The button is disabled again at start and after
 * each local machine switch. Repair timers from the dispatcher are forwarded to the selector.
 */
using CustomClasses;
using CustomClasses.Simulation.RobotSwitching;
using Svelto.IoC;
using UnityEngine.UI;
using UnityEngine;

namespace CustomClasses.UI.RobotSwitching
{
    sealed class RobotSelectorSimulation : MonoBehaviour, IInitialize
    {
        [Inject(true)]
        internal MachineSwitchDispatcher switchDispatcher { get; private set; }

        public Button confirmationButton;
        public Text confirmationButtonText;

        private RobotSelector _selector;
        

        public void OnDependenciesInjected()
        {
            _selector = GetComponent<RobotSelector>();
            _selector.OnSelectRobot += OnSelectRobot;

            switchDispatcher.onMachineUnderRepairs += HandleMachineUnderRepairs;
            switchDispatcher.onLocalSwitchMachine += LocalMachineSwitched;

            OnSelectionCleared();
        }
        
        /// <summary>
        /// The null checks let either UI reference be left unassigned in the inspector.
        /// </summary>
        private void OnSelectionCleared()
        {
            if (confirmationButton != null)
            {
                confirmationButton.interactable = false;
            }

            if (confirmationButtonText != null)
            {
                confirmationButtonText.text = "Select Robot First";
            }
        }

        private void OnSelectRobot(int machineId)
        {
            if (confirmationButton != null)
            {
                confirmationButton.interactable = true;
            }

            if (confirmationButtonText != null)
            {
                confirmationButtonText.text = "SWITCH TO:";
            }
        }

        /// <summary>
        /// Passes the repair time through unchanged for the selector to display.
        /// </summary>
        private void HandleMachineUnderRepairs(int machineId, float time)
        {
            _selector.SetUnderRepairStatus(machineId, time);
        }

        private void LocalMachineSwitched(int playerId, int machineId)
        {
            OnSelectionCleared();
        }
    }
}
