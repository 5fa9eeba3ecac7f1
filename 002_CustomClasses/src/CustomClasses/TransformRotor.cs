using System;
using Framework.Tick;
using UnityEngine;


namespace CustomClasses
{
    /// <summary>
    /// Spins rotatedObject by rotationVector degrees per second, in local space, each tick.
    /// </summary>
    internal class TransformRotor : MonoBehaviour, ITickable, IBoolCondition
    {
        [SerializeField] internal Transform rotatedObject;
        [SerializeField] internal Vector3 rotationVector;
        Func<bool> _condition;

        void OnEnable()
        {
            TickBehaviour.Instance.Add(this);
        }

        void OnDisable()
        {
            TickBehaviour.Instance.Remove(this);
        }

        public void SetCondition(Func<bool> cond)
        {
            _condition = cond;
        }

        bool CheckCondition()
        {
            // With no condition set, the rotor never spins. This is the opposite default to
            // TransformRotorNetworkTime.
            return _condition != null && _condition();
        }

        public void Tick(float deltaSec)
        {
            if (rotatedObject != null && CheckCondition())
            {
                // Scaling by deltaSec makes the rotation rate frame-rate independent. For example,
                // (0,90,0) turns 90 degrees per second.
                rotatedObject.Rotate(rotationVector * deltaSec, Space.Self);
            }
        }
    }
}
