/*
 * Describes a spherical shield volume by its local centre and its squared radius.
 */
using UnityEngine;

namespace Simulation
{
    public struct FusionShieldCollider
    {
        public Vector3 localCenter;
        public float radiusSq;
        
        public FusionShieldCollider(Vector3 _localCenter, float _radius)
        {
            localCenter = _localCenter;
            // A radius of 3 gives a radiusSq of 9, which can be compared against a squared
            // distance without a square root.
            radiusSq = _radius * _radius;
        }
    }
}
