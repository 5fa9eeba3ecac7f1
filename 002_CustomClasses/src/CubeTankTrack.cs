/*
 * Drives one tank-track cube through a centre WheelCollider plus extra colliders, all of which get
 * the same torque. Awake caches the centre collider's transform and suspension target, adds a
 * CubeInput and fixes the base top speed. Callers then update the grounded state, friction,
 * torque, load and RPM ratios each step and read the results through the read-only properties.
 * Torque is smoothed by a moving average before it reaches the colliders, and overclocking
 * rescales maxRPM from the value fixed in Awake.
 */
using System.Collections.Generic;
using Simulation;
using UnityEngine;

internal sealed class CubeTankTrack : MonoBehaviour, IDisableInMultiplayer, IOverclockable
{
    /// <summary>
    /// Number of past torque values that AverageTorque averages.
    /// </summary>
    private const int NUM_HISTORY_ITEMS = 8;

    [SerializeField]
    internal float clutchTurnScalar;

    [SerializeField]
    internal TankTrackFriction friction;

    [SerializeField]
    internal WheelCollider centerCollider;

    [SerializeField]
    internal WheelCollider[] otherColliders;

    [SerializeField]
    internal int Level = 1;

    [SerializeField]
    internal float maxTorque = 100f;

    [SerializeField]
    internal float motorizedBrakeTorque = 50f;

    [SerializeField]
    internal float acceleration = 1f;

    [SerializeField]
    internal float maxRPM = 100f;

    public string audioEvent = "TankTracks_T3";

    [SerializeField]
    internal int distanceToCentreLine = 1;

    internal Transform T;

    internal CubeInput cubeInput;

    internal MachineSide machineSide;

    internal float throttleMultiplier;

    internal bool isGrounded;

    private Transform _wheelColliderTransform;

    private float _load;

    private float _avgRPM;

    private float _avgRPMRatio;

    private float _maxRPMRatio;

    private float _initialTargetPos;

    private float _initialMaxRpm;

    private WheelHit _hit;

    private float _invMaxTorque = 1f;

    private Queue<float> _motorTorqueHistory = new Queue<float>();

    private Queue<float> _brakeTorqueHistory = new Queue<float>();

    internal float initialTargetPosition => _initialTargetPos;

    internal float load => _load;

    internal float rpm => _avgRPM;

    internal float rpmRatio => _avgRPMRatio;

    internal float maxRPMRatio => _maxRPMRatio;

    public Vector3 wheelColliderAxis => _wheelColliderTransform.right;

    public Vector3 wheelColliderUp => _wheelColliderTransform.up;

    public enum MachineSide
    {
        center,
        right,
        left
    }

    private void OnValidate()
    {
        // Editor-time guard that keeps the clutch scalar in [-1, 1] and replaces a non-positive
        // maxRPM with 1.
        clutchTurnScalar = Mathf.Clamp(clutchTurnScalar, -1f, 1f);
        if (maxRPM <= 0f)
        {
            maxRPM = 1f;
        }
    }

    private void Awake()
    {
        T = base.transform;
        _wheelColliderTransform = centerCollider.transform;
        JointSpring suspensionSpring = centerCollider.suspensionSpring;
        _initialTargetPos = suspensionSpring.targetPosition;
        _initialMaxRpm = maxRPM;
        cubeInput = base.gameObject.AddComponent<CubeInput>();
        if (maxTorque > 0f)
        {
            _invMaxTorque = 1f / maxTorque;
        }
        // The audio event picks a fixed base top speed for each known track tier and overrides the
        // serialized maxRPM. The last tier also depends on Level, and an unmatched event keeps the
        // serialized value.
        switch (audioEvent)
        {
            case "TankTracks_T3":
                _initialMaxRpm = 374f;
                break;
            case "TankTracks_T5":
                _initialMaxRpm = 365.50003f;
                break;
            case "TankTracks_T7":
                _initialMaxRpm = 356.99997f;
                break;
            case "TankTracks_T9":
                if (Level == 4)
                {
                    _initialMaxRpm = 348.5f;
                }
                else
                {
                    _initialMaxRpm = 340f;
                }
                break;
        }
        maxRPM = _initialMaxRpm;
    }

    public void LevelUp(OverclockerLevelData levelData)
    {
        // Scales from the Awake value rather than the current maxRPM, so repeated level changes do
        // not compound.
        maxRPM = _initialMaxRpm * levelData.caterpillarTrackTopSpeed;
    }

    internal void UpdateLoad()
    {
        _load = Mathf.Abs(centerCollider.motorTorque) * _invMaxTorque;
    }

    internal void UpdateGrounded()
    {
        isGrounded = false;
        if (centerCollider.GetGroundHit(out _hit))
        {
            isGrounded = true;
            return;
        }
        foreach (WheelCollider otherCollider in otherColliders)
        {
            if (otherCollider.GetGroundHit(out _hit))
            {
                isGrounded = true;
                return;
            }
        }
    }

    internal void UpdateFriction(float rpmRatio)
    {
        UpdateColliderFriction(centerCollider, rpmRatio);
        for (int i = 0; i < otherColliders.Length; i++)
        {
            UpdateColliderFriction(otherColliders[i], rpmRatio);
        }
    }

    private void UpdateColliderFriction(WheelCollider collider, float rpmRatio)
    {
        // Colliders off the ground keep their previous friction curves. Grounded ones use the hit
        // surface's dynamic friction, or 0.5 when that surface has no physics material.
        if (collider.GetGroundHit(out _hit) && _hit.collider != null)
        {
            float groundFriction = 0.5f;
            if (_hit.collider.sharedMaterial != null)
            {
                groundFriction = _hit.collider.sharedMaterial.dynamicFriction;
            }
            collider.forwardFriction = friction.GetForwardWheelFrictionCurve(groundFriction, rpmRatio);
            collider.sidewaysFriction = friction.GetSidewaysWheelFrictionCurve(groundFriction, rpmRatio);
        }
    }

    internal void SetWheelColliderRotation(Vector3 rot)
    {
        // Rotates the collider transform by the rotation that carries its down direction onto rot,
        // so its down axis ends up along that vector.
        _wheelColliderTransform.rotation = Quaternion.FromToRotation(-_wheelColliderTransform.up, rot) * _wheelColliderTransform.rotation;
    }

    internal void SetTorque(float motorTorque, float brakeTorque)
    {
        // Both values are replaced by their running averages before being applied, so every
        // collider gets the smoothed torque.
        AverageTorque(ref motorTorque, _motorTorqueHistory);
        AverageTorque(ref brakeTorque, _brakeTorqueHistory);
        centerCollider.motorTorque = motorTorque;
        centerCollider.brakeTorque = brakeTorque;
        for (int i = 0; i < otherColliders.Length; i++)
        {
            WheelCollider otherCollider = otherColliders[i];
            otherCollider.motorTorque = motorTorque;
            otherCollider.brakeTorque = brakeTorque;
        }
    }

    /// <summary>
    /// Averages up to the eight most recent values. With seven zeros queued, a new 80 averages to
    /// 10, and the first call returns its value unchanged.
    /// </summary>
    private void AverageTorque(ref float torque, Queue<float> torqueHistory)
    {
        torqueHistory.Enqueue(torque);
        while (torqueHistory.Count > NUM_HISTORY_ITEMS)
        {
            torqueHistory.Dequeue();
        }
        torque = 0f;
        foreach (float item in torqueHistory)
        {
            torque += item;
        }
        torque /= torqueHistory.Count;
    }

    internal void CalculateRPM(float modifierValue)
    {
        // The top speed used for the ratios is scaled by throttle and by the caller's modifier:
        // maxRPM 340 with throttle 0.5 and modifier 1 gives 170.
        float effectiveMaxRpm = maxRPM * throttleMultiplier * modifierValue;
        _avgRPM = Mathf.Abs(centerCollider.rpm);
        _maxRPMRatio = 0f;
        for (int i = 0; i < otherColliders.Length; i++)
        {
            float colliderRpm = Mathf.Abs(otherColliders[i].rpm);
            _avgRPM += colliderRpm;
            // The peak comes from otherColliders only, while the average also includes the centre.
            // Against 340, RPMs of 100 (centre), 170 and 340 give an average ratio of about 0.6
            // and a max ratio of 1.
            _maxRPMRatio = Mathf.Max(colliderRpm, _maxRPMRatio);
        }
        _avgRPM /= otherColliders.Length + 1;
        _avgRPMRatio = Mathf.Clamp01(_avgRPM / effectiveMaxRpm);
        _maxRPMRatio = Mathf.Clamp01(_maxRPMRatio / effectiveMaxRpm);
    }

    internal void CalculateVisualRPMRatio(float speed)
    {
        // Converts linear speed to RPM through the centre collider's circumference. At radius 0.5,
        // a speed of 3.14 is one revolution per second, or 60 rpm, compared against maxRPM with no
        // throttle or modifier scaling.
        float revolutionsPerSecond = speed / (centerCollider.radius * 3.1415927f * 2f);
        _avgRPM = revolutionsPerSecond * 60f;
        _avgRPMRatio = Mathf.Clamp01(_avgRPM / maxRPM);
        _maxRPMRatio = _avgRPMRatio;
    }
}
