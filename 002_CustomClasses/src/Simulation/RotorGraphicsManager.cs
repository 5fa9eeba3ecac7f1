using System.Collections.Generic;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Spins the blades of one robot's rotors with the engine power. Robots farther than
    /// MAX_DISTANCE from the camera are not animated.
    /// </summary>
    internal sealed class RotorGraphicsManager
    {
        const float MAX_DISTANCE = 150f;

        readonly List<CubeRotor> _rotors = new List<CubeRotor>();
        readonly Rigidbody _rb;
        readonly CameraHelper _cameraHelper;
        float _topSpeedModifier = 1f;

        public float power { private get; set; }

        public RotorGraphicsManager(RotorManager rotorManager, Rigidbody rb, CameraHelper cameraHelper)
        {
            _rb = rb;
            _cameraHelper = cameraHelper;
        }

        public void RegisterRotor(CubeRotor rotor)
        {
            _rotors.Add(rotor);
        }

        public void UnregisterRotor(CubeRotor rotor)
        {
            _rotors.Remove(rotor);
        }

        public void SetTopSpeedModifier(float modifier)
        {
            _topSpeedModifier = modifier;
        }

        public void Tick(float deltaTime)
        {
            if (_rotors.Count == 0 || !_cameraHelper.InRangeToMachine(_rb, MAX_DISTANCE))
                return;

            float spinPower = power * _topSpeedModifier;
            for (int i = 0; i < _rotors.Count; i++)
                _rotors[i].graphics.Spin(spinPower, deltaTime);
        }
    }
}
