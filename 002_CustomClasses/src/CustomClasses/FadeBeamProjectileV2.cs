/*
 * Plays a beam effect between two points. Fire stretches and aims this object. Each Update then
 * reports progress to a child FadeBeamProjectileScroller and deactivates the object once the
 * transition time has passed. Awake caches Camera.main and that scroller child, so both must
 * exist.
 */
using UnityEngine;

namespace CustomClasses
{
    public sealed class FadeBeamProjectileV2 : MonoBehaviour
    {
        public float speed = 100;
        public float minTransitionTime = 0.4f;
        public float maxTransitionTime = 3;
        public float transitionTime = 0.4f;      // how long the animation plays before it's removed?

        private float _creationTime;
        private Vector3 _endPos;

        private FadeBeamProjectileScroller _scroller;

        private Transform camTransform;
        private Transform T;

        private void Awake()
        {
            camTransform = Camera.main.transform;
            _scroller = GetComponentInChildren<FadeBeamProjectileScroller>();
            T = transform;
        }

        private void Start()
        {
            _creationTime = Time.timeSinceLevelLoad;
        }

        public void Fire(Vector3 startPos, Vector3 endPos)
        {
            _endPos = endPos;
            T.position = startPos;
            Vector3 lookVector = camTransform.position - T.position;
            // Aims the forward axis at the end point, with the up axis leaning toward the camera.
            T.LookAt(_endPos, lookVector);

            float distance = Vector3.Distance(startPos, endPos);

            // Example with speed 100: 50 units gives 0.5 s, 10 units gives 0.1 clamped to 0.4, and
            // 500 units gives 5 clamped to 3.
            transitionTime = Mathf.Clamp(distance / speed, minTransitionTime, maxTransitionTime);

            float plusWidth = T.localScale.x;
            float unscalePreservedY = T.localScale.y;
            // Centred between the endpoints, keeping the prefab's x and y scale and using the
            // distance as the z scale.
            T.position = Vector3.Lerp(startPos, endPos, 0.5f);
            T.localScale = new Vector3(plusWidth, unscalePreservedY, distance);

            // Restarting the clock here makes the fade begin at Fire rather than at Start.
            _creationTime = Time.timeSinceLevelLoad;
            gameObject.SetActive(true);
        }

        private void Update()
        {
            Transform t = transform;                          // avoid unity interop overhead
            if (t == null)
            {
                _scroller.scrollAmount = 0;
                DestroyOurself();
                return;
            }

            Vector3 lookVector = camTransform.position - t.position;
            t.LookAt(_endPos, lookVector);

            float timeSinceCreate = Time.timeSinceLevelLoad - _creationTime;

            if (timeSinceCreate < transitionTime)
            {
                // Progress runs from 0 toward 1; at half the transition time it is 0.5.
                _scroller.scrollAmount = timeSinceCreate/transitionTime;
            }
            else
            {
                _scroller.scrollAmount = 0;
                DestroyOurself();
            }
        }

        private void DestroyOurself()
        {
            // Deactivates rather than destroys, so the same object can be fired again.
            gameObject.SetActive(false);
        }
    }
}
