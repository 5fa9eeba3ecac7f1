using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// A leg cube. Its foot reaches up to legLength down from the cube and steps to a new grounded
    /// spot once the old one is more than stepDistance away.
    /// </summary>
    public sealed class CubeLeg : MonoBehaviour
    {
        public Transform foot;
        public float legLength = 1.5f;
        public float stepDistance = 0.6f;

        public Transform T { get; private set; }

        /// <summary>
        /// True while no camera sees the leg.
        /// </summary>
        public bool isHidden { get; private set; }

        internal readonly LegData legData = new LegData();
        internal readonly LegGraphics graphics = new LegGraphics();

        void Awake()
        {
            T = transform;
        }

        void OnBecameVisible()
        {
            isHidden = false;
        }

        void OnBecameInvisible()
        {
            isHidden = true;
        }

        public void UpdateCachedValues()
        {
            legData.cachedPosition = T.position;
            legData.cachedUp = T.up;
        }
    }
}
