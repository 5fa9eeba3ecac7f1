using System.Collections.Generic;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Base for the managers that move the legs of one robot: each physics step measures how fast
    /// every leg moves and finds where its foot should stand.
    /// </summary>
    abstract class LegManager
    {
        protected LegGraphicsManager _legGraphics;

        protected List<CubeLeg> _legs
        {
            get { return _legGraphics.legs; }
        }

        public abstract void Tick(float deltaTime);
        public abstract void PhysicsTick(float deltaTime);

        protected void ProcessCurrentVelocity(CubeLeg leg, float deltaTime)
        {
            LegData data = leg.legData;
            if (deltaTime > 0f)
                data.velocity = (data.cachedPosition - data.lastPosition) / deltaTime;
            data.lastPosition = data.cachedPosition;
        }

        /// <summary>
        /// A moving leg aims a little ahead, by its velocity over this step.
        /// </summary>
        protected void UpdateTargetGroundedPosition(CubeLeg leg, float deltaTime)
        {
            LegData data = leg.legData;
            Vector3 down = -data.cachedUp;
            RaycastHit hit;
            if (Physics.Raycast(data.cachedPosition, down, out hit, leg.legLength))
            {
                data.legGrounded = true;
                data.targetPosition = hit.point + data.velocity * deltaTime;
            }
            else
            {
                data.legGrounded = false;
                data.targetPosition = data.cachedPosition + down * leg.legLength;
            }
        }
    }
}
