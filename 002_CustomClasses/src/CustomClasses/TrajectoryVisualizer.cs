/*
 * Draws the predicted ballistic path of a shot every frame. LateUpdate samples the arc from the
 * muzzle in fixed time steps, stops at the first collision or after the maximum flight time, and
 * feeds the points to a line renderer with an impact marker on the last point. When enabled, the
 * collision point is also sent to the minimap aim indicator. Start must run before the first
 * LateUpdate so that gravity is set.
 */
namespace CustomClasses
{
    using Svelto.DataStructures;
    using Svelto.IoC;
    using UnityEngine;

    internal class TrajectoryVisualizer : MonoBehaviour
    {
#pragma warning disable 0649

        /// <summary>
        /// Launch speed along the muzzle's forward axis, in units per second.
        /// </summary>
        [SerializeField]
        private float _projectileSpeed = 64f;

        // Total travel time.
        [SerializeField]
        private float _maxTime = 2.0f;

        // Test for collision every _timeStep.
        [SerializeField]
        private float _timestep = 0.033333335f;

        [SerializeField]
        private Transform _muzzle;

        [SerializeField]
        private LineRenderer _trajectoryLineRenderer;

        [SerializeField]
        private Transform _impactPointRenderer;

        // First offset when cast the raycast
        [SerializeField]
        private float _firstOffsetPosition = 0f;

        [Inject(true)]
        private MinimapAimIndicator aimIndicator { get; set; }

        [SerializeField]
        private bool _indicatedOnMinimap = false;

#pragma warning restore

        private FasterList<Vector3> _linePointsList = new FasterList<Vector3>();

        private Vector3 _muzzlePosition;
        private Vector3 _directionVelocity;
        private Vector3 _gravity;

        #region UnityLifecycle

        private void Start()
        {
            // Gravity is read once, so later changes to Physics.gravity do not bend the drawn arc.
            _gravity = Physics.gravity;
            _trajectoryLineRenderer.useWorldSpace = true;
        }

        public void LateUpdate()
        {
            _trajectoryLineRenderer.enabled = true;
            _linePointsList.Clear();
            _muzzlePosition = _muzzle.position;
            _directionVelocity = _muzzle.forward * _projectileSpeed;
            // Only the first point is shifted forward by _firstOffsetPosition; later points come
            // from Position, which starts at the muzzle itself.
            Vector3 prevPoint = _muzzlePosition + _firstOffsetPosition * _muzzle.forward;
            _linePointsList.Add(prevPoint);

            // With the defaults of 1/30 s steps and a 2 s limit, the loop samples roughly 60
            // points; a point past _maxTime is not added.
            for (float t = _timestep; ; t += _timestep)
            {
                // Project position after timestep.
                Vector3 newPoint = Position(t);

                RaycastHit hit;

                // Test for collision.
                if (Physics.Linecast(prevPoint, newPoint, out hit, GameLayers.SHOOTING_OTHERS_LAYER))
                {                    
                    // The indicator is updated only on a hit, so it keeps its last position when
                    // the arc ends in the air.
                    if ((aimIndicator != null) && _indicatedOnMinimap)
                    {
                        aimIndicator.UpdateAimedPosition(hit.point);
                    }
                    _linePointsList.Add(hit.point);
                    break;
                }

                // The time limit is checked after the collision test, so the last sampled segment
                // can still register a hit.
                if (t > _maxTime)
                {
                    break;
                }

                // Step the start
                _linePointsList.Add(newPoint);
                prevPoint = newPoint;
            }

            int count = _linePointsList.Count;

            if (count > 0)
            {
                _trajectoryLineRenderer.SetVertexCount(count);
                for (int i = 0; i < count; i++)
                {
                    _trajectoryLineRenderer.SetPosition(i, _linePointsList[i]);
                }

                if (_impactPointRenderer != null)
                {
                    // The marker sits at the hit point, or at the last sampled point when nothing
                    // was hit.
                    _impactPointRenderer.position = _linePointsList[count - 1];
                    _impactPointRenderer.gameObject.SetActive(true);
                }
            }
            else
            {
                if (_impactPointRenderer != null)
                {
                    _impactPointRenderer.gameObject.SetActive(false);
                }
            }
        }

        private void OnDestroy()
        {
            if (_trajectoryLineRenderer != null)
            {
                // DestroyImmediate removes the line renderer component and the marker object right
                // away instead of at the end of the frame.
                DestroyImmediate(_trajectoryLineRenderer);
            }

            if (_impactPointRenderer != null)
            {
                DestroyImmediate(_impactPointRenderer.gameObject);
            }
        }

        #endregion

        /// <summary>
        /// Calculates position of the projectile after time t.
        /// </summary>
        /// <param name="t">Time after starting motion.</param>
        protected virtual Vector3 Position(float t)
        {
            // Projectile motion p = p0 + v·t + ½·g·t². Example: speed 64 and gravity (0, −9.81, 0)
            // at t = 1 s give 64 units forward and about 4.9 units down.
            Vector3 A = _directionVelocity * t;
            Vector3 B = 0.5f * _gravity * t * t;

            return _muzzlePosition + A + B;
        }
    }
}
