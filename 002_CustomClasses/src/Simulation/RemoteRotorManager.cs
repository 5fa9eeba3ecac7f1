/*
 * Rotor manager for machines driven by a remote client or by AI. It picks whichever input wrapper
 * the board carries, and runs the base rotor tick only when a rigidbody and at least one hover or
 * prop rotor exist.
 */
using UnityEngine;

namespace Simulation
{
    sealed class RemoteRotorManager : RotorManager
    {
        public RemoteRotorManager(GameObject machineBoard, CameraHelper cameraHelper,
            PlayerModifierContainer modifierContainer)
            : base(machineBoard, cameraHelper, modifierContainer)
        {
            // A remote-client wrapper takes precedence; the AI wrapper is looked up only when no
            // remote-client wrapper is found.
            _inputWrapper = machineBoard.GetComponentInChildren<MachineInputWrapperRemoteClient>();
            if (_inputWrapper == null)
            {
                _inputWrapper = machineBoard.GetComponentInChildren<MachineInputWrapperAI>();
            }

            _rb = machineBoard.GetComponentInChildren<Rigidbody>();
        }
        
        public override void Tick(float deltaTime)
        {
            if (_rb == null)
            {
                return;
            }

            if (_hoverRotors.Count == 0 && _propRotors.Count == 0)
            {
                return;
            }

            base.Tick(deltaTime);
        }
    }
}
