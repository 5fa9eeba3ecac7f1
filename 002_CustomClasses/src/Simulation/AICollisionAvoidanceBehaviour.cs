using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Looks ahead of an AI robot for something to run into. When a hit is close it backs away,
    /// steering to the freer side, and keeps doing so for AVOID_TIME seconds. Directions are in
    /// the robot's own space: x steers, z drives.
    /// </summary>
    internal sealed class AICollisionAvoidanceBehaviour
    {
        const float LOOK_AHEAD = 6f;
        const float AVOID_TIME = 1.5f;

        readonly Transform _root;
        readonly float _distanceToMachineFront;
        readonly Vector3 _machineSize;
        float _avoidTimeLeft;
        Vector3 _avoidDirection;

        public AICollisionAvoidanceBehaviour(Transform root, float distanceToMachineFront, Vector3 machineSize)
        {
            _root = root;
            _distanceToMachineFront = distanceToMachineFront;
            _machineSize = machineSize;
        }

        public bool DoWeAvoidCollision(out Vector3 moveDirection, out Vector3 avoidDirection)
        {
            if (_avoidTimeLeft <= 0f && ObstacleAhead())
            {
                _avoidTimeLeft = AVOID_TIME;
                _avoidDirection = new Vector3(FreerSide(), 0f, -1f);
            }

            avoidDirection = _avoidTimeLeft > 0f ? _avoidDirection : Vector3.zero;
            moveDirection = avoidDirection;
            return _avoidTimeLeft > 0f;
        }

        public void Tick(float deltaTime)
        {
            if (_avoidTimeLeft > 0f)
                _avoidTimeLeft -= deltaTime;
        }

        bool ObstacleAhead()
        {
            Vector3 origin = _root.position + Vector3.up * (_machineSize.y * 0.5f);
            return Physics.Raycast(origin, _root.forward, _distanceToMachineFront + LOOK_AHEAD);
        }

        /// <summary>
        /// Backing away turns the robot, so the wheel goes towards the side with more room.
        /// </summary>
        float FreerSide()
        {
            Vector3 origin = _root.position + Vector3.up * (_machineSize.y * 0.5f);
            float reach = _distanceToMachineFront + LOOK_AHEAD;
            bool rightBlocked = Physics.Raycast(origin, (_root.forward + _root.right).normalized, reach);
            bool leftBlocked = Physics.Raycast(origin, (_root.forward - _root.right).normalized, reach);
            if (rightBlocked && !leftBlocked)
                return 1f;
            return -1f;
        }
    }
}
