/*
 * Finds the control wrapper on a machine's GameObject or its children, trying the local, then
 * remote client, then AI wrapper types and returning the first found, or null when none exists.
 */
using UnityEngine;

namespace CustomClasses.Utils
{
    internal static class InputWrapperUtil
    {
        public static IMachineControl GetInputWrapper(this GameObject machineBoard)
        {
            IMachineControl machineControl;
            machineControl = machineBoard.GetComponentInChildren<MachineInputWrapperLocal>();
            if (machineControl == null)
            {
                machineControl = machineBoard.GetComponentInChildren<MachineInputWrapperRemoteClient>();
            }

            if (machineControl == null)
            {
                machineControl = machineBoard.GetComponentInChildren<MachineInputWrapperAI>();
            }

            return machineControl;
        }
    }
}
