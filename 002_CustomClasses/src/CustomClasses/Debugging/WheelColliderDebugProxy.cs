/*
 * Exposes a WheelCollider's suspension spring, radius, suspension distance, mass, torques and rpm
 * as flat float properties that read and write straight through to the wheel. Initialize must run
 * before any property is used, because every accessor dereferences the stored _wheel.
 */
using UnityEngine;

namespace CustomClasses.Debugging
{
    internal class WheelColliderDebugProxy : MonoBehaviour
    {
        private WheelCollider _wheel;

        public float Spring_spring
        {
            get => _wheel.suspensionSpring.spring;
            set
            {
                // suspensionSpring is a struct returned by value, so each spring setter copies it,
                // changes one field and assigns the whole struct back. Changing only the copy
                // would leave the wheel unchanged.
                var spring = _wheel.suspensionSpring;
                spring.spring = value;
                _wheel.suspensionSpring = spring;
            }
        }

        public float Spring_damper
        {
            get => _wheel.suspensionSpring.damper;
            set
            {
                var spring = _wheel.suspensionSpring;
                spring.damper = value;
                _wheel.suspensionSpring = spring;
            }
        }

        public float Spring_targetPosition
        {
            get => _wheel.suspensionSpring.targetPosition;
            set
            {
                var spring = _wheel.suspensionSpring;
                spring.targetPosition = value;
                _wheel.suspensionSpring = spring;
            }
        }

        public float Wheel_radius
        {
            get => _wheel.radius;
            set => _wheel.radius = value;
        }

        public float Wheel_suspensionDistance
        {
            get => _wheel.suspensionDistance;
            set => _wheel.suspensionDistance = value;
        }

        public float Wheel_mass
        {
            get => _wheel.mass;
            set => _wheel.mass = value;
        }

        public float Wheel_motorTorque
        {
            get => _wheel.motorTorque;
            set => _wheel.motorTorque = value;
        }

        public float Wheel_brakeTorque
        {
            get => _wheel.brakeTorque;
            set => _wheel.brakeTorque = value;
        }

        /// <summary>
        /// WheelCollider.rpm has no setter, so this mirror is read-only.
        /// </summary>
        public float Wheel_rpm_ReadOnly => _wheel.rpm;

        /// <summary>
        /// Stores the wheel reference; calling it again retargets every property to the new wheel.
        /// </summary>
        public void Initialize(WheelCollider wheel)
        {
            this._wheel = wheel;
        }
    }
}
