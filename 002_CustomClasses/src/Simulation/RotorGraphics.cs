using System;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// How one rotor's blades look when turning: from idleSpinSpeed with no power up to
    /// maxSpinSpeed (degrees per second) at full power.
    /// </summary>
    [Serializable]
    public sealed class RotorGraphics
    {
        public Transform blades;
        public float idleSpinSpeed = 360f;
        public float maxSpinSpeed = 1800f;

        Transform _rotor;
        Quaternion _initialBladeRotation;

        public void InitialiseRotorGraphics(Transform rotor)
        {
            _rotor = rotor;
            if (blades != null)
                _initialBladeRotation = blades.localRotation;
        }

        /// <summary>
        /// A re-enabled rotor starts from its resting blade position.
        /// </summary>
        public void OnEnable()
        {
            if (_rotor != null && blades != null)
                blades.localRotation = _initialBladeRotation;
        }

        internal void Spin(float power, float deltaTime)
        {
            if (blades == null)
                return;
            float speed = Mathf.Lerp(idleSpinSpeed, maxSpinSpeed, Mathf.Clamp01(power));
            blades.Rotate(Vector3.up, speed * deltaTime, Space.Self);
        }
    }
}
