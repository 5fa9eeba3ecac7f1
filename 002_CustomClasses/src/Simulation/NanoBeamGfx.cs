/*
 * Drives the nano beam's visuals: StartBeam and StopBeam grow or shrink the beam along local z,
 * optionally through a HOTween sequence, while UpdateBeam follows the target each frame unless a
 * tween is running. While the object is enabled it is registered with TickBehaviour, and Tick
 * advances three wrapping timers that scroll the beam texture and spin and scroll the smoke.
 * UpdateScale keeps both materials' texture tiling proportional to the z scale so textures repeat
 * instead of stretching.
 */
using UnityEngine;
using Framework.Tick;
using Holoville.HOTween;
using Holoville.HOTween.Core;

namespace Simulation
{
    public class NanoBeamGfx : BeamGfxBase, ITickable
    {
        const float TWEEN_TIME = 0.125f;

        public Transform smoke;
        public Transform beam;
        public float beamPeriod = 3f;
        public float smokeRotationPeriod = 3f;
        public float smokePeriod = 3f;
        public float beamScaleFactor = 2.5f;

        public bool IsActive       { get { return _isActive; } }
        public bool IsTweening     { get { return _tween != null; } }
        public float MaxRange      { get; set; }

        void Awake()
        {
            // Camera.main is read once here, so UpdateFaceCamera uses the camera that was main at
            // Awake.
            _cameraTransform = Camera.main.transform;
            _smokeMaterial = smoke.GetComponentInChildren<MeshRenderer>().materials[0];
            _beamMaterial = beam.GetComponentInChildren<MeshRenderer>().materials[0];
            _beamOriginalTex = _beamMaterial.mainTexture;
            // The initial tiling values are the per-unit-scale baseline that UpdateScale
            // multiplies by the current z scale.
            _initialSmokeTexScale = _smokeMaterial.mainTextureScale.y;
            _initialBeamTexScale = _beamMaterial.mainTextureScale.y;
            
            // The inspector periods are scaled once per Awake, so beamPeriod 3 becomes 6 and
            // smokePeriod 3 becomes 7.5; smokeRotationPeriod is left unchanged.
            beamPeriod *= 2;
            smokePeriod *= 2.5f;
        }

        public void StartBeam(bool useTween, float distance, TweenDelegate.TweenCallback onComplete)
        {
            _beamTimer = 0f;
            _smokeTimer = 0f;
            _smokeRotationTimer = 0f;

            gameObject.SetActive(true);
            _isActive = true;
            
            if (useTween)
            {
                // Any running grow or shrink tween is killed first so two tweens never drive
                // localScale at once.
                if (_tween != null) { _tween.Kill(); }
                // Target length is distance times beamScaleFactor and duration scales with
                // distance over MaxRange: distance 50 with MaxRange 100 gives z 125 over 0.0625
                // seconds.
                _tween = StartTween(distance * beamScaleFactor, distance / MaxRange * TWEEN_TIME,
                    () =>
                {
                    _tween = null;
                    onComplete();
                },
                () =>
                {
                    // Retiling on every tween update keeps the texture density constant while the
                    // beam grows.
                    UpdateScale();
                });
            }
            else
            {
                var t = transform;
                var localScale = t.localScale;
                localScale.z = distance * beamScaleFactor;
                t.localScale = localScale;
                UpdateScale();
                onComplete();
            }
        }

        public void StopBeam(bool useTween)
        {
            // _isActive drops immediately, even while the shrink tween is still playing.
            _isActive = false;
            
            if (useTween)
            {
                if (_tween != null) { _tween.Kill(); }
                // Shrinking always takes the full TWEEN_TIME, whatever the current length.
                _tween = StartTween(0f, TWEEN_TIME,
                    () =>
                {
                    _tween = null;
                    // Deactivating the object triggers OnDisable, which unregisters from ticking.
                    gameObject.SetActive(false);
                },
                () =>
                {
                    UpdateScale();
                });
            }
            else
            {
                _tween = null;
                gameObject.SetActive(false);
            }
        }

        public void UpdateBeam(Vector3 endPos, float distance)
        {
            // While a tween owns the scale, hit position and length updates are ignored.
            if (_tween == null)
            {
                var t = transform;
                _hitPosition = endPos;
                var localScale = t.localScale;
                localScale.z = distance * beamScaleFactor;
                t.localScale = localScale;
                UpdateScale();
                UpdateFaceCamera();
            }
        }

        public void Tick(float deltaSec)
        {
            _beamTimer += deltaSec;
            // The wrap compares against the absolute period, but the offset divides by the signed
            // period, so a negative period scrolls the other way. With beamPeriod 6, a timer of
            // 6.1 wraps to 0.1, giving an offset of about 0.017.
            var beamPeriodPositive = Mathf.Abs(beamPeriod);
            if (_beamTimer > beamPeriodPositive)
            {
                _beamTimer -= beamPeriodPositive;
            }

            _smokeRotationTimer += deltaSec;
            beamPeriodPositive = Mathf.Abs(smokeRotationPeriod);
            if (_smokeRotationTimer > beamPeriodPositive)
            {
                _smokeRotationTimer -= beamPeriodPositive;
            }
            
            _smokeTimer += deltaSec;
            beamPeriodPositive = Mathf.Abs(smokePeriod);
            if (_smokeTimer > beamPeriodPositive)
            {
                _smokeTimer -= beamPeriodPositive;
            }

            UpdateBeamTexture();
            UpdateSmokeRotation();
        }

        void UpdateBeamTexture()
        {
            // The offset runs from 0 to 1 over one period, so the scroll loops seamlessly.
            var y = _beamTimer / beamPeriod;
            _beamMaterial.mainTextureOffset = new Vector2(0, y);
        }

        void UpdateSmokeRotation()
        {
            var localRot = smoke.localRotation;
            Vector3 euler = localRot.eulerAngles;
            var t = _smokeRotationTimer / smokeRotationPeriod;
            // One full smoke rotation is made per smokeRotationPeriod; at half the period z is 180
            // degrees.
            euler.z = t * 360f;
            localRot.eulerAngles = euler;
            smoke.localRotation = localRot;

            t = _smokeTimer / smokePeriod;
            _smokeMaterial.mainTextureOffset = new Vector2(0, t);
        }

        void UpdateFaceCamera()
        {
            // Using the camera direction as the up vector turns the beam so its face points
            // towards the camera as it aims at the hit point.
            var perp = _cameraTransform.position - beam.position;
            beam.LookAt(_hitPosition, perp);
        }
        
        Sequence StartTween(float scaleTo, float time, TweenDelegate.TweenCallback onComplete, TweenDelegate.TweenCallback onUpdate)
        {
            // Callbacks are attached to the sequence, so onComplete fires only when the whole
            // sequence finishes and is skipped if it is killed.
            var s = new Sequence(new SequenceParms().OnComplete(onComplete).OnUpdate(onUpdate));
            Vector3 newScale = transform.localScale;
            newScale.z = scaleTo;
            s.Append(HOTween.To(transform, time, new TweenParms().Prop("localScale", newScale).Ease(EaseType.EaseInQuad)));
            s.Play();
            return s;
        }

        void UpdateScale()
        {
            var currentScale = transform.localScale.z;
            var temp = _smokeMaterial.mainTextureScale;
            // A z scale of 125 with an initial tiling of 0.02 gives a tiling of 2.5.
            temp.y = currentScale * _initialSmokeTexScale;
            _smokeMaterial.mainTextureScale = temp;

            temp = _beamMaterial.mainTextureScale;
            temp.y = currentScale * _initialBeamTexScale;
            _beamMaterial.mainTextureScale = temp;
        }

        void OnEnable()
        {
            TickBehaviour.Instance.Add(this);
        }
        
        void OnDisable()
        {
            TickBehaviour.Instance.Remove(this);
            // A tween killed here never reaches its completion callback, so StartBeam's onComplete
            // is not invoked.
            if (_tween != null) { _tween.Kill(); }
        }

        public override void OnMachineRecoloured(bool isEnemy, int colourTeamId)
        {
            // Colour team id 250 gets a beam texture loaded from the YellowTeamContent bundle;
            // every other id restores the texture captured in Awake.
            if (colourTeamId == 250)
            {
                var tex = AssetBundleContainer.LoadTexture("Nano_beam_inner_L10_G", "YellowTeamContent");
                SetCustomBeamTexture(tex);
            }
            else
            {
                ResetBeamTexture();
            }
        }
        
        /// <summary>
        /// All three timers stay within their period's absolute value through the wrap in Tick.
        /// </summary>
        float _beamTimer;
        float _smokeTimer;
        float _smokeRotationTimer;

        Vector3 _hitPosition;
        Transform _cameraTransform;
        
        float _initialSmokeTexScale;
        float _initialBeamTexScale;
        
        bool _isActive;
        
        /// <summary>
        /// Non-null only while a grow or shrink sequence is playing, which is what IsTweening
        /// reports.
        /// </summary>
        Sequence _tween;
    }
}
