/*
 * Tracks whether one ski's wheel collider touches ground and for how long. An external caller
 * refreshes it through OnThrustingTick, and it resets when the component is disabled.
 */
using UnityEngine;
using CustomClasses;

namespace Simulation
{
    public sealed class CubeSki : MonoBehaviour
    {
        private bool _isGrounded, _enabled;
        private float _timeLastGrounded;

        public WheelCollider wheelCollider;
        public float lightMass = 100, heavyMass = 1000;
        public float maxSteerAngle, steerDegreesPerSec;

        public BrakeTorque lightBrakeTorque, heavyBrakeTorque;

        public WheelFriction friction;

        internal bool IsGrounded { get { return _isGrounded; } }

        internal bool IsEnabled { get { return _enabled; } }

        /// <summary>
        /// Seconds since the last landing: for example, landing at 10.0 and reading at 12.5 gives
        /// 2.5. It is always 0 while airborne.
        /// </summary>
        internal float TimeOnGround { get { if (_isGrounded) { return TimeC.timeSinceLevelLoad - _timeLastGrounded; } else { return 0.0f; } } }

        internal InternalCubeSki data { get; private set; }

        internal bool backOfMachine { get; set; }

        private void Awake()
        {
            // Runs before InternalCubeSki is built, so the wrapper receives the collider with six
            // times its configured suspension travel.
            wheelCollider.suspensionDistance *= 6;
            data = new InternalCubeSki(wheelCollider);
        }

        internal void OnThrustingTick(float deltaTime)
        {
            bool lastGrounded = IsGrounded;

            _isGrounded = wheelCollider.isGrounded;

            // The landing time is stamped only on the change from airborne to grounded, not on
            // every grounded tick.
            if (lastGrounded != _isGrounded && _isGrounded)
            {
                _timeLastGrounded = TimeC.timeSinceLevelLoad;
            }
        }

        void OnEnable()
        {
            _enabled = true;
        }

        void OnDisable()
        {
            _enabled = false;
            // Clearing the flag makes the first grounded tick after re-enabling count as a new
            // landing.
            _isGrounded = false;
        }

        public override string ToString()
        {
            return FastConcatUtility.FastConcat(base.ToString(), string.Format(" [Max Steer Angle: {0}, Grounded: {1}, Enabled: {2}]", maxSteerAngle, _isGrounded, _enabled));
        }
    }
}
