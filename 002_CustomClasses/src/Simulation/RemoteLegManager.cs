/*
 * Drives the leg simulation for a machine that is not controlled locally, and skips the work when
 * the camera is far away. PhysicsTick measures the camera's distance to the machine's rigidbody,
 * stores it, and then updates each visible leg. Tick reuses that stored distance to decide whether
 * to animate the leg graphics.
 */
using System;
using UnityEngine;

namespace Simulation
{
    sealed class RemoteLegManager: LegManager
    {
        /// <summary>
        /// Beyond this camera distance, neither leg physics nor leg graphics are updated.
        /// </summary>
        private const float MaxDistForMoveAnimation = 150f;

        private CameraHelper camUtil;
        /// <summary>
        /// Only PhysicsTick writes this value. It starts at 0, so graphics keep running until the
        /// first physics step measures a real distance.
        /// </summary>
        private float _distToMachine;
        private Rigidbody rb;
        private IMachineControl _inputWrapper;

        public RemoteLegManager(GameObject machineBoard, CameraHelper cameraUtility)
        {
            camUtil = cameraUtility;
            rb = machineBoard.GetComponentInChildren<Rigidbody>();
            
            // The leg graphics attach to the object that holds the first child Rigidbody found
            // under the board.
            _legGraphics = new LegGraphicsManager(rb.gameObject);
        }

        public override void Tick(float deltaTime)
        {
            if (_legs.Count <= 0)
            {
                return;
            }
            
            if (_distToMachine > MaxDistForMoveAnimation)
            {
                return;
            }
                
            _legGraphics.Tick(deltaTime);
        }

        public override void PhysicsTick(float deltaTime)
        {
            if (_legs.Count <= 0)
            {
                return;
            }
            
            _distToMachine = camUtil.GetDistanceFromMachine(rb, true);

            if (_distToMachine > MaxDistForMoveAnimation)
            {
                return;
            }

            for (int i = 0; i < _legs.Count; i++)
            {
                CubeLeg leg = _legs[i];
                if (leg.T == null)
                {
                    continue;
                }

                if (leg.isHidden)
                {
                    continue;
                }

                // The leg's cached values are refreshed before its velocity and grounded target
                // are computed from them.
                leg.UpdateCachedValues();
                ProcessCurrentVelocity(leg, deltaTime);
                UpdateTargetGroundedPosition(leg, deltaTime);
            }
        }
    }
}
