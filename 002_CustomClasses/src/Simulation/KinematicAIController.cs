/*
 * Moves an AI object toward its steering target node on physics steps by setting the rigidbody's
 * position and rotation directly, holding it on the terrain surface. Initialise must run before
 * the first FixedUpdate, because movement reads the steering and visibility-toggle references it
 * stores.
 */
using System.Linq;
using UnityEngine;

namespace Simulation
{
#pragma warning disable 0618

    public sealed class KinematicAIController : MonoBehaviour {
        private const int UPDATE_EVERY_X_FRAMES = 1;

        private float _speedScale;

        private Transform T;
        private Rigidbody RB;
        private AISteeringBehaviour _steering;
        private ToggleKinematicForVisibility _toggleKinematicForVisiblity;

        public bool isPaused { get { return _toggleKinematicForVisiblity.isPaused; } }

        void Awake() {
            T = transform;
            RB = rigidbody;

            // A static counter staggers instances by creation order. With an interval of 1, an
            // instance starting at 0 skips its first step and then moves on every step.
            myTurn = totalTurn;
            totalTurn++;
        }

        internal void Initialise(ToggleKinematicForVisibility toggleKinematicForVisiblity, AISteeringBehaviour steering, KinematicAIInfo kinematicAIInfo) {
            _speedScale = kinematicAIInfo.speedScale;

            _steering = steering;
            _toggleKinematicForVisiblity = toggleKinematicForVisiblity;
        }

        private int myTurn;
        private static int totalTurn;

        void FixedUpdate() {
            if (myTurn >= UPDATE_EVERY_X_FRAMES) {
                if (isPaused) {
                    MoveTowardsWayPoint();
                }

                myTurn = 0;
            }
            myTurn++;
        }

        void MoveTowardsWayPoint() {
            // check to see we have valid target nodes
            if (!_steering.CheckTargetPathNode()) {
                return;
            }

            Vector3 dif = _steering.targetPathNode.position - T.position;
            // Step length is maxSpeed × speedScale × fixedDeltaTime, capped at the node's
            // DestinationRadius, so 10 × 0.25 × 0.02 gives 0.05.
            float speed = Mathf.Min(_steering.maxSpeed * _speedScale * Time.fixedDeltaTime * 1, _steering.targetPathNode.DestinationRadius);
            Vector3 nextPos = T.position + (dif.normalized * speed);
            // Nothing moves when there is no active terrain.
            if (Terrain.activeTerrain != null) {
                nextPos.y = Terrain.activeTerrain.SampleHeight(nextPos) + _steering.machineHeight;

                if (RB != null) {
                    RB.position = nextPos;
                    RB.rotation = Quaternion.LookRotation(dif);
                }
            }
        }
    }
}
