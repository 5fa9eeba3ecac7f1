/*
 * Holds plain per-leg animation state (positions, timing, sync group and flags) with no behaviour
 * beyond a progress ratio.
 */
using UnityEngine;

namespace Simulation {
    sealed class LegGraphics {
        public bool canAnimate;

        public float currentTransitionTime;
        public bool isAnimating;

        public bool quietAnimation;

        public bool legRetracted;

        public int syncGroup;
        public Vector3 startPos;
        public Vector3 targetPos;
        public float totalTransitionTime = 1f;

        /// <summary>
        /// Elapsed fraction, so 0.5 / 1 gives 0.5. A zero totalTransitionTime gives infinity or
        /// NaN.
        /// </summary>
        public float animationProgress {
            get { 
                return currentTransitionTime / totalTransitionTime;
            }
        }
    }
}
