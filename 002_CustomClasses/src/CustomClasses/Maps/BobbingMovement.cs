/*
 * Bobs an object back and forth along a direction around its start position by driving a kinematic
 * Rigidbody from the physics tick. Start records the start position and a seed derived from it, so
 * objects placed at different spots move out of phase. Each PhysicsTick turns networked time into
 * a ping-pong value, eases it, and moves the body between start minus and start plus moveDistance.
 * Optionally, the camera distance is rechecked every 0.25 to 0.5 seconds and motion pauses beyond
 * the threshold; a change of spectate target forces an immediate recheck.
 */
using Framework.Tick;
using Simulation;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.Maps
{
    internal class BobbingMovement : MonoBehaviour, IPhysicallyTickable, IInitialize
    {
        [Inject]
        private CameraHelper cameraHelper { get; set; }

        [Inject]
        private SpectateTarget spectateTarget { get; set; }

        public float moveDistance = 2f;
        public Vector3 moveDir = Vector3.up;
        public float moveSpeed = 1f;
        public float timeOffset = 0;

        /// <summary>
        /// When false, the object always moves, and the injected camera and spectate helpers are
        /// dropped in OnDependenciesInjected.
        /// </summary>
        [Header("Distance-based activation")] public bool useDistanceActivationThreshold = false;
        public float distanceActivationThreshold = 300;
        public bool distanceActivationIsScaledByQuality = true;

        /// <summary>
        /// Stays true unless the distance check turns it off; while false, PhysicsTick leaves the
        /// body where it stopped.
        /// </summary>
        private bool _active = true;
        private float _positionSeed;
        private Transform T;
        private Rigidbody _rb;
        private Vector3 _startPosition;
        private float _nextDistanceCheckTime;

        public void OnDependenciesInjected()
        {
            if (useDistanceActivationThreshold)
            {
                spectateTarget.spectateTargetChanged += OnSpectateTargetChanged;
            }
            else
            {
                // PhysicsTick only reads cameraHelper when the threshold is enabled, so these
                // references are not needed otherwise.
                cameraHelper = null;
                spectateTarget = null;
            }
        }

        private void OnSpectateTargetChanged(int playerId)
        {
            // Zero is below any positive level time, so the next PhysicsTick re-measures distance
            // for the new target at once.
            _nextDistanceCheckTime = 0f;
        }

        private void OnEnable()
        {
            TickBehaviour.Instance.AddPhysical(this);
        }

        private void OnDisable()
        {
            TickBehaviour.Instance.RemovePhysical(this);
        }

        private void Start()
        {
            moveDir = moveDir.normalized;
            T = transform;

            _startPosition = T.position;
            // Integer floors are multiplied, then y squared is added; e.g. start (1.3, 2, 0.6)
            // gives 5 * 2 + 4 = 14.
            _positionSeed = Mathf.FloorToInt(Mathf.Abs(_startPosition.x) * 4) *
                            Mathf.FloorToInt(Mathf.Abs(_startPosition.z) * 4) + _startPosition.y * _startPosition.y;

            // Kinematic so MovePosition drives it without physics forces; interpolation smooths
            // motion between physics steps.
            _rb = gameObject.AddComponent<Rigidbody>();
            _rb.isKinematic = true;
            _rb.interpolation = RigidbodyInterpolation.Interpolate;
        }

        private float EaseInOutQuad(float x)
        {
            // Slow at both ends, fast in the middle: 0.25 gives 0.125, 0.5 gives 0.5, 0.75 gives
            // 0.875.
            return x < 0.5 ? 2 * x * x : 1 - Mathf.Pow(-2 * x + 2, 2) / 2;
        }

        public void PhysicsTick(float deltaSec)
        {
            if (useDistanceActivationThreshold && _nextDistanceCheckTime < Time.timeSinceLevelLoad)
            {
                float distance = cameraHelper.GetDistanceFromPoint(_startPosition,
                    distanceActivationIsScaledByQuality, 4f);
                _active = distance < distanceActivationThreshold;
                _nextDistanceCheckTime = Time.timeSinceLevelLoad + UnityEngine.Random.Range(0.25f, 0.5f);
            }

            if (!_active)
                return;

            Vector3 startPos = _startPosition - moveDir * moveDistance;
            Vector3 targetPos = _startPosition + moveDir * moveDistance;

            // Calculate new t value
            float t = NetworkTime.FloatTimeLerped;
            t += _positionSeed + timeOffset;                // Apply time seed
            // The seed is scaled by moveSpeed too; e.g. a shifted time of 1.3 at speed 1 yields
            // 0.7, on its way back toward 0.
            t = Mathf.PingPong(t * moveSpeed, 1);           // Convert to ping-pong value that gets clamped between 0 and 1

            _rb.MovePosition(Vector3.Lerp(startPos, targetPos, EaseInOutQuad(t)));
        }

        private void OnDrawGizmos()
        {
            Vector3 center = transform.position;
            if (Application.isPlaying)
            {
                // At play time the transform is moving, so the recorded start keeps the gizmo
                // fixed on the path's center.
                center = _startPosition;
            }

            var a = center - moveDir.normalized * moveDistance;
            var b = center + moveDir.normalized * moveDistance;

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(a, b);
            Gizmos.DrawSphere(center, 0.2f);

            Gizmos.color = Color.green;
            Gizmos.DrawSphere(a, 0.05f);
            Gizmos.DrawSphere(b, 0.05f);
        }
    }
}
