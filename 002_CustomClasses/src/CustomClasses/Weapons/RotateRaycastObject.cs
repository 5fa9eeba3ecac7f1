/*
 * Turns a horizontal transform and a vertical transform toward the target point of the
 * WeaponRaycast found on the machine root. Start records both transforms' starting local rotations
 * and locates that raycast. Each WeaponUpdate derives target angles from the aim point, steps the
 * current angles toward them at a speed-limited rate, wraps them into ±π and rebuilds both
 * rotations from the recorded starts. Current and target angles are kept in radians, while the
 * inspector limits and rotationSpeed are in degrees.
 */
using System;
using System.Diagnostics;
using Framework.Tick;
using Simulation;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Math = System.Math;

namespace CustomClasses.Weapons
{
    /// <summary>
    /// Works in conjunction with the raycast-based turret weapons.
    /// This will rotate an object like a dome/ring/etc. in order to aim it at the raycast's target point.
    /// </summary>
    internal class RotateRaycastObject : MonoBehaviour, IAssignOwner, IInternalWeapon, Framework.ES.IComponent
    {
        [Header("Transforms")]
        [SerializeField]
        private Transform horizontalTransform;

        [SerializeField]
        private Transform verticalTransform;

        [Header("Rotation Settings")]
        [SerializeField]
        private float rotationSpeed;

        [SerializeField]
        private float minHorizAngle;

        [SerializeField]
        private float maxHorizAngle;

        [SerializeField]
        private float minVertAngle;

        [SerializeField]
        private float maxVertAngle;

        [SerializeField]
        private float verticalRotationMult;

        /// <summary>
        /// Base rotations captured in Start. ApplyRotations resets to them on every update, so the
        /// stored angles are absolute rather than accumulated.
        /// </summary>
        private Quaternion _initialHorizontalRotation;
        private Quaternion _initialVerticalRotation;

        private float _currentHorizontalAngle = 0f;
        private float _currentVerticalAngle = 0f;

        private float _targetHorizontalAngle = 0f;
        private float _targetVerticalAngle = 0f;

        private WeaponRaycast _weaponRaycast;
        private int _owningPlayerId;
        private int _owningMachineId;
        private bool _isDestroyed;

        //Class Members
        public int OwnerID => _owningPlayerId;
        public int MachineID => _owningMachineId;

        public bool isDestroyed => _isDestroyed;
        public bool needsFullQualityRotation => false;

        public void SetOwner(int ownerPlayerId, int machineId)
        {
            _owningPlayerId = ownerPlayerId;
            _owningMachineId = machineId;
        }

        private WeaponRaycast FindWeaponRaycastOnMachine()
        {
            // Find the parent with the machine root component
            var machine = GameUtility.GetMachineRoot(this.transform);

            // The WeaponRaycast is located all the way up at the MachineRoot level
            var factorySpec = machine.GetComponent<WeaponRaycast>();

            return factorySpec;
        }

        private void Start()
        {
            DesignByContract.Check.Require(horizontalTransform != null, "horizontalTransform is null");
            DesignByContract.Check.Require(verticalTransform != null, "verticalTransform is null");

            this._initialHorizontalRotation = horizontalTransform.localRotation;
            this._initialVerticalRotation = verticalTransform.localRotation;

            // A failure while locating the raycast is logged instead of propagated, so Start still
            // finishes after the initial rotations are recorded.
            try
            {
                this._weaponRaycast = FindWeaponRaycastOnMachine();

                this._weaponRaycast.SetMaxRangeIfBelow(75f);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private void OnEnable()
        {
            // isDestroyed mirrors the enabled state: disabling the component reports it as
            // destroyed, and enabling it clears the flag.
            this._isDestroyed = false;
        }

        private void OnDisable()
        {
            this._isDestroyed = true;
        }

        /// Rotation

        /// <summary>
        /// Calculates the remaining distance between the current (this) angle and target angle
        /// If the angle between the two is > 180°, will find the shortest distance
        /// </summary>
        /// <param name="verticalAxis"></param>
        /// <param name="maxStep"></param>
        /// <returns></returns>
        private float CalculateDifference(bool verticalAxis, float maxStep)
        {
            bool isCyclic = false;
            float difference;
            float cyclicDifference = 0f;

            if (verticalAxis)
            {
                // A true argument selects the horizontal angles. The min/max span is treated as
                // wrapping only when it exceeds 359°.
                isCyclic = (maxHorizAngle - minHorizAngle) > 359.0f ? true : false;

                cyclicDifference = (6.2831855f * Mathf.Sign(_targetHorizontalAngle));
                difference = _targetHorizontalAngle - _currentHorizontalAngle;
            }
            else
            {
                isCyclic = (maxVertAngle - minVertAngle) > 359.0f ? true : false;

                cyclicDifference = (6.2831855f * Mathf.Sign(_targetVerticalAngle));
                difference = _targetVerticalAngle - _currentVerticalAngle;
            }

            if (isCyclic)
            {
                // The alternative goes the other way round the circle. Target 3.0 and current -3.0
                // give a direct difference of 6.0 but a cyclic one of 3.0 - 6.283 + 3.0 = -0.283,
                // which wins as the shorter turn.
                cyclicDifference = ((verticalAxis ? _targetHorizontalAngle : _targetVerticalAngle) - cyclicDifference) - (verticalAxis ? _currentHorizontalAngle : _currentVerticalAngle);

                if (Mathf.Abs(cyclicDifference) < Mathf.Abs(difference))
                {
                    difference = cyclicDifference;
                }
            }

            //Clamp towards the 'true' target 
            if (difference < -maxStep || difference > maxStep)
            {
                // The step is capped at maxStep in either direction, so a difference of 0.5 with
                // maxStep 0.03 becomes 0.03.
                difference = maxStep * Mathf.Sign(difference);
            }

            return difference;
        }
        public void WeaponUpdate(float deltaTime)
        {
            // No need to do work if time wasn't progressed.
            if (deltaTime <= float.Epsilon)
            {
                return;
            }
            if (horizontalTransform == null || verticalTransform == null)
            {
                return;
            }
            AimAtTargetPoint(_weaponRaycast.targetPoint);

            // rotationSpeed is degrees per second, clamped to 0..360 and converted to radians. A
            // speed of 90 with a 0.02 s delta gives 1.8°, about 0.0314 rad per update.
            float verticalRotationStrength = Mathf.Clamp(rotationSpeed, 0f, 360f) * deltaTime * 0.01745329251f;
            float horizontalRotationStrength = verticalRotationStrength * verticalRotationMult;

            // The horizontal angles move by at most verticalRotationStrength, and the vertical
            // angles by at most that value times verticalRotationMult.
            float difference_Horizontal = CalculateDifference(true, verticalRotationStrength);
            float difference_Vertical = CalculateDifference(false, horizontalRotationStrength);

            _currentHorizontalAngle += difference_Horizontal;
            _currentVerticalAngle += difference_Vertical;

            // Wrapping keeps each angle within ±π; for example, 3.2 becomes 3.2 - 6.283 = -3.083.
            if (Mathf.Abs(_currentHorizontalAngle) > 3.1415927f)
            {
                _currentHorizontalAngle -= 6.2831855f * Mathf.Sign(_currentHorizontalAngle);
            }
            if (Mathf.Abs(_currentVerticalAngle) > 3.1415927f)
            {
                _currentVerticalAngle -= 6.2831855f * Mathf.Sign(_currentVerticalAngle);
            }

            ApplyRotations();
        }

        public void WeaponLateUpdate(float deltaTime)
        {
        }

        private void ApplyRotations()
        {
            //Horizontal Rotation
            horizontalTransform.localRotation = _initialHorizontalRotation;
            // Each part turns around its own current up or right vector in world space, with the
            // stored radians converted to degrees.
            horizontalTransform.Rotate(horizontalTransform.up, this._currentHorizontalAngle * 57.29578f, Space.World);

            //Vertical Rotation
            verticalTransform.localRotation = _initialVerticalRotation;
            verticalTransform.Rotate(verticalTransform.right, this._currentVerticalAngle * 57.29578f, Space.World);
        }

        public void AimAtTargetPoint(Vector3 aimPoint)
        {
            // The offset from the vertical pivot to the aim point is rotated by the inverse of
            // this object's rotation, so both target angles are measured in this object's local
            // frame.
            Vector3 vector = aimPoint - verticalTransform.position;
            Quaternion rotation = transform.rotation;
            Quaternion quaternion = Quaternion.Inverse(rotation);
            Vector3 vector2 = quaternion * vector;
            this.SetTargetVerticalAngle(vector2);
            this.SetTargetHorizontalAngle(vector2);
        }

        private void SetTargetVerticalAngle(Vector3 direction)
        {
            Vector3 _direction = direction;
            Vector3 vector = _direction;
            // The direction is compared with its flattened copy. The angle between them is the
            // elevation, signed positive when the direction points up, so (0,1,1) gives
            // acos(0.707) = 0.785 rad.
            vector.y = 0f;
            vector.Normalize();
            _direction.Normalize();
            float num = Vector3.Dot(Vector3.up, _direction);
            num = Mathf.Sign(num);
            float num2 = Vector3.Dot(_direction, vector);
            num2 = Mathf.Clamp(num2, -1f, 1f);
            float num3 = Mathf.Acos(num2) * num;
            float num4 = this.minVertAngle * 0.017453292f;
            float num5 = this.maxVertAngle * 0.017453292f;
            // The elevation is clamped to the vertical limits converted to radians and then
            // negated before it is stored as the target.
            num3 = Mathf.Clamp(num3, num4, num5);
            _targetVerticalAngle = num3 * -1f;
        }

        private void SetTargetHorizontalAngle(Vector3 direction)
        {
            Vector3 vector = direction;
            vector.y = 0f;
            vector.Normalize();
            // The yaw is the angle between the flattened direction and forward, signed by the
            // direction's right component. For example, (1,0,1) yields +0.785 rad (45°) before
            // clamping to the horizontal limits.
            float num = Vector3.Dot(vector, Vector3.right);
            num = Math.Sign(num);
            float num2 = Vector3.Dot(vector, Vector3.forward);
            num2 = Mathf.Clamp(num2, -1f, 1f);
            float num3 = Mathf.Acos(num2) * num;
            float num4 = this.minHorizAngle * 0.017453292f;
            float num5 = this.maxHorizAngle * 0.017453292f;
            num3 = Mathf.Clamp(num3, num4, num5);
            _targetHorizontalAngle = num3;
        }
    }
}
