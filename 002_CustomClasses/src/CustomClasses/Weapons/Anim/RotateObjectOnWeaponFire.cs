/*
 * Plays a short rotation on a chosen transform whenever the linked weapon raises its
 * fire-animation event. OnEnable hooks Rotate onto the internal weapon's OnFireAnimation and
 * OnDisable unhooks it, both only when IsEnabledByConfig allows. Rotate starts the RotateOverTime
 * coroutine through TaskRunner when the camera is close enough. The coroutine slerps toward the
 * current rotation times _rotateBy along the animation curve, and FinishRotation then restores the
 * Awake rotation or keeps the end rotation. The event handler and the coroutine share _isRotating,
 * _elapsedTime and _isActive.
 */
using DesignByContract;
using System.Collections;
using UnityEngine;

namespace CustomClasses.Weapons.Anim
{
    public class RotateObjectOnWeaponFire : MonoBehaviour, IGetDistanceFromCamera
    {
        /// <summary>
        /// Set from outside through IGetDistanceFromCamera and read only in Rotate. Until something
        /// sets it, it stays 0, so every shot passes the distance test.
        /// </summary>
        public float distanceFromCamera { private get; set; }

        /// <summary>
        /// When an override returns false, OnEnable and OnDisable return early, so the component
        /// never subscribes to fire events.
        /// </summary>
        protected virtual bool IsEnabledByConfig => true;

        [SerializeField]
        private Vector3 _rotateBy = new Vector3(0f, 0f, 60f);

        [SerializeField]
        private float _rotationDuration = 0.1f;

        [SerializeField]
        private bool _returnToOriginalRotationOnEnd = true;

        [SerializeField]
        private float _maxDistanceFromCamera = 60f;

        [SerializeField]
        InstantProjectileWeapon _weapon;

        [SerializeField]
        Transform _transformToRotate;

        [SerializeField]
        AnimationCurve _animation;

        private InternalInstantProjectileWeapon _internalWeapon;

        private Quaternion _originalRotation;
        private bool _isRotating;
        private bool _isActive;

        private float _elapsedTime;

        private void Awake()
        {
            _originalRotation = _transformToRotate.localRotation;
        }

        private void OnEnable()
        {
            if (!IsEnabledByConfig)
            {
                return;
            }
            _isActive = true;

            // The internal weapon is fetched once and reused, so later enables skip the lookup.
            if (_internalWeapon == null)
            {
                _internalWeapon = _weapon._internalWeapon;
            }
            _internalWeapon.OnFireAnimation += Rotate;
        }

        private void OnDisable()
        {
            if (!IsEnabledByConfig)
            {
                return;
            }
            _isActive = false;

            if (_internalWeapon != null)
            {
                _internalWeapon.OnFireAnimation -= Rotate;
            }
        }

        private void Rotate()
        {
            // A shot during a running rotation restarts its timer instead of starting a second
            // coroutine, so the curve replays from the same start rotation.
            if (_isRotating)
            {
                _elapsedTime = 0;
                return;
            }

            if (distanceFromCamera < _maxDistanceFromCamera)
            {
                TaskRunner.Instance.Run(RotateOverTime(_rotationDuration));
            }
        }

        private IEnumerator RotateOverTime(float rotationDuration)
        {
            _isRotating = true;

            Quaternion startRotation = _transformToRotate.localRotation;
            // The end rotation is relative to the rotation at coroutine start. With
            // _returnToOriginalRotationOnEnd off, each shot builds on the previous one, for
            // example another 60° about z per shot.
            Quaternion endRotation = startRotation * Quaternion.Euler(_rotateBy);

            _elapsedTime = 0f;
            while (_elapsedTime < rotationDuration)
            {
                // OnDisable clears _isActive, so a running rotation jumps to its final pose on its
                // next step.
                if (!_isActive)
                {
                    FinishRotation(endRotation);
                    yield break;
                }

                // For a 0.1 s duration at 0.05 s elapsed, the curve is sampled at 0.5. Elapsed
                // time is advanced after the pose is applied, so the first frame samples 0, and
                // the final pose comes from FinishRotation rather than from the curve at 1.
                float elapsedPercentage = _elapsedTime / rotationDuration;
                float progress = _animation.Evaluate(elapsedPercentage);
                _transformToRotate.localRotation = Quaternion.Slerp(startRotation, endRotation, progress);
                _elapsedTime += TimeC.deltaTime;
                yield return null;
            }

            FinishRotation(endRotation);
        }

        private void FinishRotation(Quaternion endRotation)
        {
            if (_returnToOriginalRotationOnEnd)
            {
                _transformToRotate.localRotation = _originalRotation;
            }
            else
            {
                _transformToRotate.localRotation = endRotation;
            }
            _isRotating = false;
            _elapsedTime = 0f;
        }
    }
}
