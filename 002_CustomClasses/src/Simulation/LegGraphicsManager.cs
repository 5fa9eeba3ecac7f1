using System.Collections.Generic;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Animates the feet of one robot's legs: a foot too far from where it should stand steps there
    /// in STEP_TIME seconds along a small arc.
    /// </summary>
    internal sealed class LegGraphicsManager
    {
        const float STEP_TIME = 0.25f;
        const float STEP_HEIGHT = 0.3f;

        public readonly List<CubeLeg> legs;

        public LegGraphicsManager(GameObject machineRoot)
        {
            legs = new List<CubeLeg>(machineRoot.GetComponentsInChildren<CubeLeg>());
        }

        public void Tick(float deltaTime)
        {
            for (int i = 0; i < legs.Count; i++)
            {
                CubeLeg leg = legs[i];
                if (leg.T == null || leg.foot == null || leg.isHidden)
                    continue;

                LegGraphics graphics = leg.graphics;
                Vector3 target = leg.legData.targetPosition;
                if (!graphics.isAnimating && (leg.foot.position - target).sqrMagnitude > leg.stepDistance * leg.stepDistance)
                {
                    graphics.isAnimating = true;
                    graphics.startPos = leg.foot.position;
                    graphics.currentTransitionTime = 0f;
                    graphics.totalTransitionTime = STEP_TIME;
                }

                if (!graphics.isAnimating)
                    continue;

                graphics.targetPos = target;
                graphics.currentTransitionTime += deltaTime;
                float progress = Mathf.Clamp01(graphics.animationProgress);
                leg.foot.position = Vector3.Lerp(graphics.startPos, graphics.targetPos, progress) + leg.legData.cachedUp * (Mathf.Sin(progress * Mathf.PI) * STEP_HEIGHT);
                if (progress >= 1f)
                    graphics.isAnimating = false;
            }
        }
    }
}
