/*
 * Wraps a WheelCollider so that ski steering and braking act on it directly. The last steer angle
 * is also kept in a public field so it can be read back.
 */
using UnityEngine;

namespace Simulation
{
    internal sealed class InternalCubeSki
    {
        public float currentSteerAngle;
        WheelCollider _wheel;

        public InternalCubeSki(WheelCollider wheel)
        {
            _wheel = wheel;
        }

        public void SetCurrentSteerAngle(float angle)
        {
            currentSteerAngle = angle;
            _wheel.steerAngle = currentSteerAngle;
        }

        public void SetBrakeTorque(float torque)
        {
            _wheel.brakeTorque = torque;
        }
    }
}
