using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// What a leg knows about itself after its last physics step.
    /// </summary>
    internal sealed class LegData
    {
        public bool legGrounded;
        public Vector3 velocity;
        public Vector3 targetPosition;
        public Vector3 cachedPosition;
        public Vector3 cachedUp;
        public Vector3 lastPosition;
    }
}
