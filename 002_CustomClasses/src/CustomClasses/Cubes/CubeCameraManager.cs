/*
 * Tracks the registered local camera cubes, averages their world positions every tick, and blends
 * that average into a camera position through a zoom factor that eases between 0 and 1. A toggle
 * input above 0.2 flips the zoom state. SetZoomState then starts or restarts a 0.3333-second
 * coroutine that moves the factor toward its target, plays a sound, completes a hint and records
 * the change while a replay is being recorded. During replay playback, recorded changes drive
 * SetZoomState silently instead. ApplyOffset reads the shared offset and factor, so its result
 * depends on the last Tick and on how far the lerp has got.
 */
using System.Collections;
using Framework.ES;
using Framework.Tick;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;
using CustomClasses.ReplaySystem;
using CustomClasses.ReplaySystem.Events;

namespace CustomClasses.Cubes
{
    public sealed class CubeCameraManager : IInitialize, ITickable, IHandleCharacterInput, IComponent, IInputComponent
    {
        [Inject(true)] private HintSystemController hints { get; set; }

        [Inject(true)] private IReplayRecorder replayRecorder { get; set; }
        [Inject(true)] private IReplayPlayer replayPlayer { get; set; }

        const float LERP_DURATION = 0.3333f;

        private bool _toggleZoom = true;
        private bool _previousToggleZoom = true;

        private float _currentLerpedFactor = 1f;
        private float _desiredLerpFactor = 1f;
        public Vector3 zoomWorldOffset;
        public Vector3 zoomLocalOffset;

        private FasterList<CubeCamera> _cubeCameras = new FasterList<CubeCamera>();

        public void OnDependenciesInjected()
        {
            // The replay listener is attached only if playback is already running when
            // dependencies are injected, and it is not detached here.
            if (replayPlayer.IsPlaying)
                replayPlayer.OnEvent += OnReplayEvent;
        }

        public void Register(CubeCamera cubeCamera)
        {
            _cubeCameras.Add(cubeCamera);
            // A count of 1 right after adding means the list has just gone from empty to
            // non-empty, so the allow-tip hint fires on that transition only.
            if (_cubeCameras.Count == 1)
            {
                Utility.Console.Log($"First player camera registered");
                hints.ConditionCompleted(HintType.CameraCube_AllowShowTip);
            }
        }

        public void DeRegister(CubeCamera cubeCamera)
        {
            _cubeCameras.Remove(cubeCamera);
            // Fires only on the transition to zero registered cameras.
            if (_cubeCameras.Count == 0)
            {
                Utility.Console.Log($"All player cameras deregistered");
                hints.ConditionCompleted(HintType.CameraCube_DisallowShowTip);
            }
        }

        private void ComputeAverageWorldOffset()
        {
            var averageWorldOffset = Vector3.zero;

            // With no cameras the offset becomes zero, which ApplyOffset treats as no offset at
            // all.
            if (_cubeCameras.Count == 0)
            {
                zoomWorldOffset = Vector3.zero;
                return;
            }

            foreach (var cubeCamera in _cubeCameras)
            {
                averageWorldOffset += cubeCamera.transform.position;
            }

            // Example: cameras at (0,0,0) and (2,4,0) give an average of (1,2,0).
            averageWorldOffset /= _cubeCameras.Count;

            zoomWorldOffset = averageWorldOffset;
        }

        public void HandleCharacterInput(InputCharacterData data)
        {
            // Toggling only works while at least one camera cube is registered.
            if (data[CharacterInputAxis.TOGGLE_CAMERA_CUBE] > 0.2f && _cubeCameras.Count != 0)
            {
                SetZoomState(!_toggleZoom, false);
            }
        }

        public void Tick(float deltaTime)
        {
            ComputeAverageWorldOffset();
        }

        private void SetZoomState(bool toggleZoom, bool silent)
        {
            // Asking for the state already held does nothing, so no lerp, sound, hint or replay
            // event is produced.
            if (_toggleZoom == toggleZoom)
                return;

            _toggleZoom = toggleZoom;

            // In ApplyOffset a factor of 1 applies the full offset and a factor of 0 applies none.
            _desiredLerpFactor = _toggleZoom ? 1 : 0;
            LerpCamera();

            if (_previousToggleZoom != _toggleZoom)
            {
                if (!silent)
                {
                    // Switching on posts 1.1 and switching off posts 0.9 with the same UI event.
                    if (_toggleZoom)
                        Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIButtonSelect, 1.1f);
                    else
                        Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIButtonSelect, 0.9f);
                }

                if (!hints.HintIsFinished(HintType.CameraCube_ModeSwitched))
                {
                    hints.ConditionCompleted(HintType.CameraCube_ModeSwitched);
                }

                // Recording the new state lets playback reproduce it later through OnReplayEvent.
                if (replayRecorder.IsRecording)
                    replayRecorder.RecordEvent(new CubeCameraStateChangedEvent(_toggleZoom));

                _previousToggleZoom = _toggleZoom;
            }
        }

        private void OnReplayEvent(ReplayEvent ev)
        {
            // Playback passes silent, so no sound is posted, but the hint and recording checks
            // still run.
            if (ev.playbackEventId == ReplaySystem.ReplayEvents.CubeCameraStateChanged)
                SetZoomState(((CubeCameraStateChangedEvent)ev).toggleZoom, true);
        }

        public void ApplyOffset(ref Vector3 position, ref Vector3 seatPosition)
        {
            // A zero world offset, as left by having no cameras, leaves the position untouched.
            if (zoomWorldOffset == Vector3.zero)
                return;

            // Example: an average of (10,0,0), a seat at (4,0,0) and a factor of 0.5 move the
            // position by (3,0,0).
            zoomLocalOffset = zoomWorldOffset - seatPosition;
            position += zoomLocalOffset * _currentLerpedFactor;
        }

        private IEnumerator LerpFactorOverTime(float duration)
        {
            _isLerping = true;
            // The lerp starts from the current factor, so reversing midway blends back from the
            // partial value rather than jumping.
            _originalLerpFactor = _currentLerpedFactor;
            _elapsedTime = 0f;

            while (_elapsedTime < duration)
            {
                // Example: at 0.0833 s of 0.3333 s the progress is 0.25, which eases to about
                // 0.146.
                float percentageComplete = _elapsedTime / duration;
                var easedPercentageComplete = EaseInOutSine(percentageComplete);

                _currentLerpedFactor = Mathf.Lerp(
                    _originalLerpFactor,
                    _desiredLerpFactor,
                    easedPercentageComplete
                );

                // The factor is set before time advances, and each step waits one frame.
                _elapsedTime += TimeC.deltaTime;
                yield return null;
            }

            // The loop exits before the eased value reaches 1, so the factor is snapped to the
            // exact target here.
            _currentLerpedFactor = _desiredLerpFactor;
            _isLerping = false;
        }

        public float EaseInOutSine(float value)
        {
            // Maps 0 to 0, 0.5 to 0.5 and 1 to 1, moving slowly near both ends.
            return -(Mathf.Cos(Mathf.PI * value) - 1) / 2;
        }

        //creates or updates the LerpFactorOverTime Coroutine
        public void LerpCamera()
        {
            // Only one coroutine runs at a time. While one is running, resetting its start value
            // and clock makes it head for the new target from the current factor over a fresh full
            // duration.
            if (!_isLerping)
                TaskRunner.Instance.Run(LerpFactorOverTime(LERP_DURATION));
            else
            {
                _originalLerpFactor = _currentLerpedFactor;
                _elapsedTime = 0f;
            }
        }

        /// <summary>
        /// These fields are shared between LerpCamera and the running coroutine.
        /// </summary>
        private bool _isLerping;
        private float _originalLerpFactor;
        private float _elapsedTime;
    }
}
