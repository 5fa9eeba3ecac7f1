/*
 * Drives ski steering visuals and ski audio for a machine whose physics is not simulated here.
 * InitialiseMachineSkis finds the skis among the machine's children, pairs each with its
 * SkiGraphics and registers with the ticker, but only if skis exist. Tick looks up the machine's
 * input component on the root until one is found, then moves each SkiGraphics steer angle from
 * that input; PhysicsTick only updates audio.
 */
using System.Collections.Generic;
using CustomClasses;
using Framework.Tick;
using UnityEngine;

namespace Simulation
{
    public class SkiRemoteManager : ITickable, IPhysicallyTickable
    {
        IMachineControl _input;
        GameObject      _machineRoot;
        Rigidbody       _rigidBody;
        /// <summary>
        /// Each ski maps to the SkiGraphics on the same object, which may be null if that object
        /// has none.
        /// </summary>
        Dictionary<CubeSki, SkiGraphics> _skis = new Dictionary<CubeSki, SkiGraphics>();
        SkiAudioManager _audioManager;

        public void InitialiseMachineSkis(Rigidbody machineRoot, ITicker ticker)
        {
            CubeSki[] skis = machineRoot.GetComponentsInChildren<CubeSki>();
            if (skis.Length == 0)
                return;

            _rigidBody = machineRoot;
            _machineRoot = _rigidBody.gameObject;

            foreach (CubeSki ski in skis)
            {
                SkiGraphics skiGraphics = ski.GetComponent<SkiGraphics>();
                _skis[ski] = skiGraphics;
            }

            ticker.Add(this);
            ticker.AddPhysical(this);

            _audioManager = new SkiAudioManager(_rigidBody, skis);
        }

        /// <summary>
        /// The input lookup repeats every frame until a component on the root implements
        /// IMachineControl.
        /// </summary>
        public void Tick(float deltaTime)
        {
            if (_rigidBody == null)
                return;
            
            if (_input == null)
            {
                FindMachineInput();
            }

            if (_input != null)
            {
                SteerMachine(deltaTime);
            }
        }

        /// <summary>
        /// Only called after registration, which happens only when skis were found, so
        /// _audioManager is set.
        /// </summary>
        public void PhysicsTick(float deltaTime)
        {
            _audioManager.FixedUpdate(deltaTime);
        }

        /// <summary>
        /// Held steering moves each active ski's graphic at one times steerDegreesPerSec. Reversing
        /// always flips the direction, e.g. right with forward input below 0 gives -1. Otherwise
        /// the angle returns to zero at the same rate and snaps to 0 when within one step.
        /// </summary>
        void SteerMachine(float deltaTime)
        {
            bool steerRight = _input.horizontalAxis > 0f;
            bool steerLeft = _input.horizontalAxis < 0f;

            if (steerRight != steerLeft)
            {
                float direction = 0f;

                if (steerRight)
                {
                    direction = _input.forwardAxis < 0 ? -1f : 1f;
                }
                else if (steerLeft)
                {
                    direction = _input.forwardAxis < 0 ? 1f : -1f;
                }

                direction *= deltaTime;

                foreach (var pair in _skis)
                {
                    CubeSki ski = pair.Key;
                    SkiGraphics skiData = pair.Value;

                    if (ski.gameObject.activeSelf)
                    {
                        float currentAngle = skiData.steerAngle;
                        float maxAngle = ski.maxSteerAngle;
                        float rotationSpeed = direction * ski.steerDegreesPerSec;
                        // The clamp keeps the graphic inside the ski's own range of -maxAngle to
                        // maxAngle.
                        skiData.steerAngle = Mathf.Clamp(currentAngle + rotationSpeed, -maxAngle, maxAngle);
                    }
                }
            }
            else
            {
                foreach (var pair in _skis)
                {
                    CubeSki ski = pair.Key;
                    SkiGraphics skiData = pair.Value;

                    if (ski.gameObject.activeSelf)
                    {
                        float currentAngle = ski.data.currentSteerAngle;
                        float rotationSpeed = deltaTime * ski.steerDegreesPerSec;
                        if (Mathf.Abs(currentAngle) > rotationSpeed)
                        {
                            skiData.steerAngle = currentAngle - (rotationSpeed * Mathf.Sign(currentAngle));
                        }
                        else
                        {
                            skiData.steerAngle = 0f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first MonoBehaviour on the machine root that implements IMachineControl;
        /// _input stays null if there is none.
        /// </summary>
        void FindMachineInput()
        {
            MonoBehaviour[] machineComponents = _machineRoot.GetComponents<MonoBehaviour>();
            foreach (var component in machineComponents)
            {
                if (component is IMachineControl)
                {
                    _input = component as IMachineControl;
                    break;
                }
            }
        }
    }
}
