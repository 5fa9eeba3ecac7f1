using System;
using Framework.Tick;
using UnityEngine;


namespace CustomClasses
{
    /// <summary>
    /// Sets an absolute rotation derived from network time. Every client that shares that time
    /// shows the same angle.
    /// </summary>
    internal class TransformRotorNetworkTime : MonoBehaviour, ITickable, IBoolCondition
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
            // With no condition set, the rotor always runs. This is the opposite default to
            // TransformRotor.
            return _condition == null || _condition();
        }

        public void Tick(float deltaSec)
        {
            if (rotatedObject != null && CheckCondition())
            {
                // This assigns the angle rather than accumulating it, so frame hitches do not make
                // clients drift. For example, (0,10,0) at time 36 gives yaw 360.
                rotatedObject.eulerAngles = rotationVector * global::Simulation.NetworkTime.FloatTimeLerped;
            }
        }
    }
}
