/*
 * Flickers a point light's range and intensity and jitters its position with Perlin noise sampled
 * at network time, and fades the light out with camera distance. Start caches the light, its base
 * values and position and a noise seed, then registers for late ticks. Each LateTick gets fade
 * ratios from GetFadeOutRatios and switches the light off when either ratio is small. Otherwise it
 * applies the noise, and DoPerlinPositionOffset then moves the light. OnEnable and OnDisable add
 * and remove the late-tick registration.
 */
using DesignByContract;
using Framework.Tick;
using Simulation;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.Seasonal.Halloween
{
    /// <summary>
    /// Simple script to make a point light flicker as well as offset position slightly with a perlin noise.
    /// The goal is to create a fake GI effect to make the pumpkins look a little bit more interesting; however it can be added to any gameObject with a point light.
    /// The lights are faded out after a certain distance from the camera to improve performance.
    /// </summary>
    internal class PumpkinLantern : MonoBehaviour, ILateTickable
    {
        [Inject(true)]
        private CameraHelper cameraHelper { get; set; }

        /// <summary>
        /// x scales network time in the first noise coordinate, and y scales the lantern seed in
        /// the second.
        /// </summary>
        [Header("Noise")]
        public Vector2 lightPerlinNoise = Vector2.one * 4f;

        /// <summary>
        /// The clamped noise value lerps between the min and max multipliers, so with 0.8 and 1.2 a
        /// noise of 0.5 keeps the base range. The intensity pair below works the same way.
        /// </summary>
        [Header("Range")]
        public float minLightRangeMult = 0.8f;
        public float maxLightRangeMult = 1.2f;

        [Header("Intensity")]
        public float minLightIntensityMult = 0.8f;
        public float maxLightIntensityMult = 1.2f;

        /// <summary>
        /// Below fadeoutStart the light is left at full strength, and the fade is spread over the
        /// span from fadeoutStart to fadeoutEnd, measured as CameraHelper.GetDistanceFromPoint
        /// reports distance.
        /// </summary>
        [Header("Fadeout")]
        public float fadeoutStart = 75f;
        public float fadeoutEnd = 150f;
        public bool fadeoutAffectedByFov = true;

        [Header("Positioning")]
        public Vector3 positionPerlinNoise = Vector3.one * 0.5f;
        /// <summary>
        /// Each axis offset is the noise times this radius minus half of it, so a radius of 0.2
        /// keeps the light within about ±0.1 of its base position on each axis.
        /// </summary>
        public float positionMovingRadius = 0.2f;

        [Header("Debug")]
        public float testDistance;

        private Light _light;
        private Transform _lightTransform;
        private Vector3 _basePosition;
        /// <summary>
        /// Captured once in Start and used only as the point for the camera-distance test.
        /// </summary>
        private Vector3 _baseWorldPosition;
        private float _baseRange;
        private float _baseIntensity;
        /// <summary>
        /// Seeded from the light's starting distance to the world origin, so lanterns at different
        /// distances sample different parts of the noise.
        /// </summary>
        private float _lanternSeed;
        private bool _hasParent;
        private Transform _parent;

        void Start()
        {
            _light = GetComponent<Light>();
            _lightTransform = _light.transform;

            if (_lightTransform.parent != null)
            {
                this._hasParent = true;
                _parent = _lightTransform.parent;
                _basePosition = _lightTransform.localPosition;
                _baseWorldPosition = _lightTransform.position;
            }
            else
            {
                this._hasParent = false;
                _basePosition = _lightTransform.position;
                _baseWorldPosition = _basePosition;
            }

            _baseRange = _light.range;
            _baseIntensity = _light.intensity;
            _lanternSeed = _light.transform.position.magnitude;

            TickBehaviour.Instance.AddLate(this);
        }

        public void LateTick(float deltaSec)
        {
            var noiseTime = NetworkTime.FloatTime;

            GetFadeOutRatios(out var rangeFadeOutRatio, out var intensityFadeOutRatio);

            // If the lantern has been faded out, save some frame time
            if (rangeFadeOutRatio < 0.1f || intensityFadeOutRatio < 0.1f)
            {
                // Returning early skips the noise and position work. A later tick that passes the
                // check turns the light back on.
                this._light.enabled = false;
                return;
            }

            _light.enabled = true;

            var lerp = Mathf.PerlinNoise(noiseTime * lightPerlinNoise.x + _lanternSeed,
                noiseTime + _lanternSeed * lightPerlinNoise.y);

            // Mathf.PerlinNoise can return values slightly outside 0..1, so the result is clamped
            // before it drives the lerps.
            lerp = Mathf.Clamp01(lerp);

            _light.range = _baseRange * Mathf.Lerp(minLightRangeMult, maxLightRangeMult, lerp) * rangeFadeOutRatio;
            _light.intensity = _baseIntensity * Mathf.Lerp(minLightIntensityMult, maxLightIntensityMult, lerp) * intensityFadeOutRatio;

            DoPerlinPositionOffset(noiseTime);
        }

        private void GetFadeOutRatios(out float rangeRatio, out float intensityRatio)
        {
            var fovRatio = 2.4f; // (65° fov)
            // The chosen fovRatio is passed on to CameraHelper.GetDistanceFromPoint; turning
            // fadeoutAffectedByFov off swaps 2.4 for 1.1.
            if (!this.fadeoutAffectedByFov)
            {
                fovRatio = 1.1f;
            }

            // Without an injected CameraHelper the lantern is never faded.
            if (cameraHelper == null)
            {
                rangeRatio = 1f;
                intensityRatio = 1f;
                return;
            }

            var distance = cameraHelper.GetDistanceFromPoint(this._baseWorldPosition, true, fovRatio);
            distance -= this.fadeoutStart;

            if (distance <= 0f)
            {
                rangeRatio = 1f;
                intensityRatio = 1f;
                return;
            }

            var fadeOutRange = this.fadeoutEnd - this.fadeoutStart;

            // With start 75 and end 150, a distance of 112.5 is 37.5 past the start over a 75
            // span. That gives a range ratio of 1 - 0.5 + 0.05 = 0.55 and an intensity ratio of 1
            // - 0.6 = 0.4. Intensity falls faster, so beyond about 131.25 its ratio drops under
            // 0.1 and LateTick turns the light off.
            rangeRatio = Mathf.Clamp01(1f - (distance / fadeOutRange) + 0.05f);
            intensityRatio = Mathf.Clamp01(1f - (distance / fadeOutRange) * 1.2f);
        }

        private void DoPerlinPositionOffset(float noiseTime)
        {
            var x = (Mathf.PerlinNoise(noiseTime * positionPerlinNoise.x + _lanternSeed,
                noiseTime + _lanternSeed * positionPerlinNoise.y) * positionMovingRadius) - positionMovingRadius * 0.5f;

            var y = (Mathf.PerlinNoise(noiseTime * positionPerlinNoise.y + _lanternSeed,
                noiseTime + _lanternSeed * positionPerlinNoise.x) * positionMovingRadius) - positionMovingRadius * 0.5f;

            var z = (Mathf.PerlinNoise(noiseTime * -positionPerlinNoise.y + _lanternSeed,
                noiseTime + _lanternSeed * positionPerlinNoise.z) * positionMovingRadius) - positionMovingRadius * 0.5f;

            if (this._hasParent)
            {
                // With a parent, the stored local position is transformed again on every tick so
                // the light follows the parent, and the noise offset is added in world space.
                _lightTransform.position = _parent.TransformPoint(_basePosition) + new Vector3(x, y, z);
            }
            else
            {
                _lightTransform.position = _basePosition + new Vector3(x, y, z);
            }
        }

        void OnEnable()
        {
            TickBehaviour.Instance.AddLate(this);
        }

        void OnDisable()
        {
            TickBehaviour.Instance.RemoveLate(this);
        }
    }
}
