/*
 * Each frame sets the attached Light's intensity to a triangle wave between baseIntensity and
 * baseIntensity + intensityPulseOffset, driven by interpolated network time.
 */
using Simulation;
using UnityEngine;

namespace CustomClasses
{
    internal class PulsatingLight : MonoBehaviour
    {
        public float baseIntensity = 4f;
        public float intensityPulseOffset = 2f;
        public float pulseSpeed = 1f;

        private Light _light;

        private void Update()
        {
            if (_light == null)
            {
                _light = GetComponent<Light>();
            }

            var time = NetworkTime.FloatTimeLerped;
            // With the defaults 4, 2 and 1 at time 3, PingPong(3, 2) is 1, so the intensity is 5.
            var newIntensity = baseIntensity + Mathf.PingPong(time * pulseSpeed, intensityPulseOffset);

            _light.intensity = newIntensity;

        }
    }
}
