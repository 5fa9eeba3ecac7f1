using UnityEngine;

namespace CustomClasses
{
    public sealed class FadeBeamProjectileScroller : MonoBehaviour
    {
        public float positionEffect = 0.5f;  // amount of size-change dependent position offset

        internal float scrollAmount;

        private Transform T;

        private void Start()
        {
            T = transform;
        }

        /// <summary>
        /// Scrollamount 0 leaves full length; 1 shrinks depth to zero and shifts forward by
        /// positionEffect.
        /// </summary>
        private void Update()
        {
            // clamp to avoid visual seam - the projectile parent will take care of destruction
            scrollAmount = Mathf.Clamp01(scrollAmount);
            // Scroll 0.25 gives a depth of 0.75 and, with positionEffect 0.5, a forward offset of
            // 0.125.
            T.localScale = new Vector3(1, 1, 1f - scrollAmount); // clamp at one avoids seam when fading. 
            T.localPosition = new Vector3(0, 0, scrollAmount * positionEffect);
        }
    }
}
