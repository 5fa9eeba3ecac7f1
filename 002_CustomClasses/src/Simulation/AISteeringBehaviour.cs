/*
 * Steers an AI machine along a chain of path nodes and yields a moveDirection whose x is the turn
 * (-1, 0 or 1) and whose z is the throttle. Tick first lets the collision-avoidance helper claim
 * the direction. Only when it declines does path following run: the target node advances once the
 * machine is inside that node's destination radius, and the machine turns only when a point ahead
 * of it drifts out of the path corridor. Every tick then records a speed sample and may cut or
 * reverse the throttle so that the predicted speed does not pass the maximum.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Simulation
{
    internal sealed class AISteeringBehaviour
    {
        private readonly AIMoveMachine _moveMachine;
        private readonly Transform _agentTransform;
        private readonly AICollisionAvoidanceBehaviour _collisionAvoidance;
        public readonly float machineHeight;
        private readonly float _distanceToMachineFront;
        /// <summary>
        /// The constructor's maxSpeed argument replaces this initial value.
        /// </summary>
        private readonly float _maxSpeed = 100.0f;

        /// <summary>
        /// Setting a node first stores the old target's position, or the agent's own position when
        /// there was none, as the start of the current segment, so IsOnPath measures drift from the
        /// line between two nodes. A null node makes the agent target its own position, with a
        /// corridor radius of 1.
        /// </summary>
        public PathNode targetPathNode
        {
            get
            {
                return _targetPathNode;
            }
            set
            {
                _previousPathNodePosition = _targetPathNode != null
                                           ? _targetPathNode.position
                                           : _agentTransform.position;
                _targetPathNode = value;
                targetPosition = _targetPathNode != null
                                    ? _targetPathNode.position
                                    : _agentTransform.position;
                targetPathRadius = _targetPathNode != null ? _targetPathNode.PathRadius : 1;
            }
        }
        public Vector3 targetPosition { private get; set; }
        public float targetPathRadius { private get; set; }
        public float maxSpeed { get { return _maxSpeed; } }

        public Vector3 moveDirection = Vector3.zero;
        /// <summary>
        /// Extra distance past the machine's front at which IsOnPath places its steer point.
        /// </summary>
        public float forwardSteerPoint = 4;

        private PathNode _targetPathNode;
        private Vector3 _previousPathNodePosition;
        private Vector3 _avoidDirection = Vector3.zero;
        /// <summary>
        /// Speed samples keyed by Time.time. Two samples taken in the same frame share a key, and
        /// the later one overwrites the earlier.
        /// </summary>
        private Dictionary<float, float> _speedHistory = new Dictionary<float, float>();

        public AISteeringBehaviour(Transform root, float maxSpeed, AIMoveMachine moveMachine)
        {
            _moveMachine = moveMachine;
            _agentTransform = root;
            _distanceToMachineFront = moveMachine.distanceToMachineFront;
            machineHeight = moveMachine.machineSize.y;
            _maxSpeed = maxSpeed;
            _collisionAvoidance = new AICollisionAvoidanceBehaviour(root, moveMachine.distanceToMachineFront, moveMachine.machineSize);
        }

        public void Tick(float deltaTime)
        {
            // DoWeAvoidCollision fills _avoidDirection on every tick, so GetDirectionToTarget
            // below reads this tick's value.
            if (!_collisionAvoidance.DoWeAvoidCollision(out moveDirection, out _avoidDirection))
            {
                moveDirection = GetDirectionToTarget();
            }
            // Speed control runs after both branches, so it can also override the throttle that
            // avoidance chose.
            TrackAndControlSpeed();
            _collisionAvoidance.Tick(deltaTime);
        }

        /// <summary>
        /// Clears the target and returns false when there is no node or no transform. Otherwise it
        /// moves to NextNode once the agent is within DestinationRadius, comparing squared
        /// distances. It still returns true when NextNode is null, in which case the setter
        /// retargets the agent's own position.
        /// </summary>
        public bool CheckTargetPathNode()
        {
            if (targetPathNode == null || _agentTransform == null)
            {
                targetPathNode = null;
                return false;
            }
            if ((targetPathNode.position - _agentTransform.position).sqrMagnitude < targetPathNode.DestinationRadius * targetPathNode.DestinationRadius)
            {
                targetPathNode = targetPathNode.NextNode;
            }
            return true;
        }

        private Vector3 GetDirectionToTarget()
        {
            Vector3 direction = Vector3.zero;
            if (CheckTargetPathNode())
            {
                Vector3 vectorToTarget = targetPosition - _agentTransform.position;
                // Drive forward by default; only x changes below.
                direction.z = 1f;
                if (!IsOnPath())
                {
                    // A positive dot product means the target lies to the agent's right, so x
                    // becomes +1; zero or negative gives -1. A right turn is skipped while
                    // _avoidDirection.x is above 0.001, and a left turn while it is below -0.001.
                    float dot = Vector3.Dot(_agentTransform.right, vectorToTarget.normalized);
                    if (dot > 0)
                    {
                        if (_avoidDirection.x <= 0.001f)
                        {
                            direction.x = 1f;
                        }
                    }
                    else
                    {
                        if (_avoidDirection.x >= -0.001f)
                        {
                            direction.x = -1f;
                        }
                    }
                }
            }
            return direction;
        }

        private bool IsOnPath()
        {
            // Example: forwardSteerPoint 4 and a front distance of 2 put the steer point 6 units
            // ahead along forward. With a radius of 1, the machine is on the path while the offset
            // returned for the line through the target and previous node positions is shorter than
            // 1.
            Vector3 steerPoint = _agentTransform.position + _agentTransform.forward * (forwardSteerPoint + _distanceToMachineFront);
            Vector3 toPath = GameUtility.VectorFromPointToLine(targetPosition, _previousPathNodePosition, steerPoint);
            return toPath.sqrMagnitude < targetPathRadius * targetPathRadius;
        }

        private void TrackAndControlSpeed()
        {
            float currentTime = Time.time;
            float currentSpeed = _moveMachine.speed;
            _speedHistory[currentTime] = currentSpeed;

            List<float> keysToRemove = new List<float>();

            // speed samples are grouped into one-second slots going back from now
            float[] queryTime = new float[4] { 0f, -1f, -2f, -3f };
            float[] avgSpeed = new float[4];
            int[] speedsAdded = new int[4];
            // Each sample's age is rounded to whole seconds to pick a slot: an age of 0.4 goes to
            // slot 0, 1.6 to slot 2. Anything that rounds past 3 (about 3.5 s or older) is queued
            // and removed after the loop, because a Dictionary cannot change while its keys are
            // being enumerated.
            foreach (float key in _speedHistory.Keys)
            {
                float time = key;
                float queriedSecond = currentTime - time;
                int queryIndex = Mathf.RoundToInt(queriedSecond);
                if (queryIndex >= 0 && queryIndex <= queryTime.Length - 1)
                {
                    avgSpeed[queryIndex] += _speedHistory[time];
                    speedsAdded[queryIndex]++;
                }
                else
                {
                    keysToRemove.Add(time);
                }
            }
            foreach (float key in keysToRemove)
            {
                float time = key;
                _speedHistory.Remove(time);
            }
            for (int i = 0; i < queryTime.Length; i++)
            {
                // A slot with a single sample already holds its average. An empty slot stays 0 and
                // is still used as an interpolation point.
                if (speedsAdded[i] > 1)
                {
                    avgSpeed[i] /= speedsAdded[i];
                }
            }
            // predict the speed one second ahead
            float predictAfterAcceleration = LagrangeInterpolate.Interpolate(queryTime, avgSpeed, 1.0f);

            // At exactly max speed nothing changes. Below max, forward throttle is cut if the
            // prediction overshoots max. Above max, forward throttle is cut if the prediction
            // drops back under max; if the prediction stays above max, the throttle becomes -1
            // whatever z was.
            if (currentSpeed < _maxSpeed)
            {
                if (predictAfterAcceleration > _maxSpeed && moveDirection.z > 0)
                {
                    moveDirection.z = 0;
                }
            }
            else if (currentSpeed > _maxSpeed)
            {
                if ((predictAfterAcceleration < _maxSpeed) && moveDirection.z > 0)
                {
                    moveDirection.z = 0;
                }
                else if ((predictAfterAcceleration > _maxSpeed))
                {
                    moveDirection.z = -1f;
                }
            }
        }
    }
}
