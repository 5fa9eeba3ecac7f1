/*
 * Configures and reports on one wheel cube. Awake finds the child WheelCollider, records its
 * suspension target and rotation, adds a CubeInput and applies level-dependent tuning to speed,
 * mass, braking and suspension. It then snapshots the tuned top speeds for overclocking. SetOwner
 * needs the injected modifier container and subscribes to the owner's player modifiers, whose
 * callbacks keep the speed, steering and carry-mass multipliers at or above 0.01. The audio-facing
 * getters expose level, load, top speed and slip.
 */
using CustomClasses;
using Simulation;
using Svelto.IoC;
using UnityEngine;

internal sealed class CubeWheel : MonoBehaviour, IAssignOwner, IDisableInMultiplayer, IOverclockable, ICubeWheelAudioProvider, ISkipCubeCombining
{
    [SerializeField]
    internal int Level = 1;

    [SerializeField]
    internal bool motorized;

    [SerializeField]
    internal bool steerable;

    [SerializeField]
    internal float freeWheelBrakeTorque = 5f;

    [SerializeField]
    internal float maxTorque = 100f;

    [SerializeField]
    internal float motorizedBrakeTorque = 50f;

    [SerializeField]
    internal float stoppingBrakeTorque = 2000f;

    [SerializeField]
    internal float acceleration = 1f;

    [SerializeField]
    internal float maxSteeringAngle = 25f;

    [SerializeField]
    internal float maxRPM = 100f;

    [SerializeField]
    internal float maxRPMHeavy = 100f;

    [SerializeField]
    internal float massMaxSpeed = 5f;

    [SerializeField]
    private float massMinSpeed = 20f;

    [SerializeField]
    internal float aveDragBeyondMaxSpeed = 10f;

    [SerializeField]
    internal float springPerMass = 5f;

    [SerializeField]
    internal float damperPerSpring = 0.1f;

    [SerializeField]
    internal float maxMassPerWheeel = 50f;

    [SerializeField]
    internal WheelFriction friction;

    [SerializeField]
    internal DiminishingReturnsScalar diminishingReturns;

    internal Transform T;

    internal CubeInput cubeInput;

    internal WheelCollider wheelCollider;

    internal Transform wheelColliderTransform;

    private Quaternion wheelColliderTransformOriginalLocalRotation;

    internal float wheelMass;

    internal float massPerWheel = 1f;

    internal float invMassRange = 1f;

    private float _invMaxTorque = 1f;

    private float _load;

    private float _initialTargetPos;

    private WheelHit _hit;

    private float _initialMaxRpm;

    private float _initialMaxRpmHeavy;

    /// <summary>
    /// Overclocked top speeds. LevelUp writes these, while maxRPM and maxRPMHeavy keep their Awake
    /// values.
    /// </summary>
    internal float oc_maxRPM = 100f;

    internal float oc_maxRPMHeavy = 100f;

    internal float gfxSuspensionMaxExtentMult = 1f;

    internal float throttleMultiplier;

    internal float rpmModifierValue = 1f;

    internal float steeringModifierValue = 1f;

    internal float carrymassModifierValue = 1f;

    private int _ownerId;

    [Inject(true)]
    private PlayerModifierContainer modifierContainer { get; set; }

    internal float initialTargetPosition => _initialTargetPos;

    internal float rpm
    {
        get
        {
            if (wheelCollider != null)
            {
                // Normalized against 2.5 times maxRPM, so a wheel spinning at maxRPM reads 0.4.
                // Returns 0 until Awake has found the collider.
                return wheelCollider.rpm / (maxRPM * 2.5f);
            }
            return 0f;
        }
    }

    internal float load => _load;

    internal bool wheelOnGround => wheelCollider.GetGroundHit(out _hit);

    public bool IsMotorized => motorized;

    public GameObject CubeGameObject { get; private set; }

    public void SetOwner(int ownerPlayerId, int machineId)
    {
        _ownerId = ownerPlayerId;
        modifierContainer.AddListener(_ownerId, 120000, OnSpeedModifierChanged, false);
        modifierContainer.AddListener(_ownerId, 120001, OnSpeedModifierChanged, false);
        modifierContainer.AddListener(_ownerId, 121000, OnCarryMassModifierChanged, false);
        // The steering modifier is listened to only for steerable wheels, so steeringModifierValue
        // stays 1 otherwise.
        if (steerable)
        {
            modifierContainer.AddListener(_ownerId, 121001, OnSteeringModifierChanged, false);
        }
    }

    private void OnSpeedModifierChanged(int id, float value)
    {
        // The two speed modifiers combine by multiplication: whichever one changes is multiplied
        // by the stored value of the other, so 1.2 with 0.5 gives 0.6.
        switch (id)
        {
            case 120000:
                value *= modifierContainer.GetModifierValue(_ownerId, 120001);
                break;
            case 120001:
                value *= modifierContainer.GetModifierValue(_ownerId, 120000);
                break;
        }
        // The 0.01 floor keeps the multiplier positive even when the modifier value is zero.
        rpmModifierValue = Mathf.Max(0.01f, value);
    }

    private void OnSteeringModifierChanged(int modifierId, float value)
    {
        steeringModifierValue = Mathf.Max(0.01f, value);
    }

    private void OnCarryMassModifierChanged(int modifierId, float value)
    {
        carrymassModifierValue = Mathf.Max(0.01f, value);
        UpdateCarryMass();
    }

    private void Awake()
    {
        wheelCollider = GetComponentInChildren<WheelCollider>();
        T = base.transform;
        CubeGameObject = base.gameObject;
        wheelColliderTransform = wheelCollider.transform;
        JointSpring suspensionSpring = wheelCollider.suspensionSpring;
        _initialTargetPos = suspensionSpring.targetPosition;
        cubeInput = base.gameObject.AddComponent<CubeInput>();
        wheelColliderTransformOriginalLocalRotation = wheelColliderTransform.localRotation;
        CustomTagEnum customTagEnum = CustomTagEnum.None;
        CustomTag component = base.gameObject.GetComponent<CustomTag>();
        if (component != null)
        {
            customTagEnum = component.Tag;
        }
        if (maxTorque > 0f)
        {
            _invMaxTorque = 1f / maxTorque;
        }
        // Runs before any modifier callback, so the carry-mass multiplier is still 1 here.
        UpdateCarryMass();
        // Tuning applies only to cubes not tagged as custom cube objects. Tagged cubes keep their
        // serialized values apart from the heavy-speed clamp below.
        if (customTagEnum != CustomTagEnum.CustomCubeGameObject)
        {
            if (Level != 6)
            {
                maxRPM *= 1.8f;
                maxRPMHeavy *= 2.05f;
                stoppingBrakeTorque *= 2.5f;
                gfxSuspensionMaxExtentMult = 0.75f;
                wheelCollider.suspensionDistance *= 2f;
            }
            else
            {
                maxRPM *= 1.4f;
                maxRPMHeavy *= 1.25f;
                maxMassPerWheeel *= 1.32f;
                acceleration *= 3f;
                stoppingBrakeTorque *= 1.5f;
                motorizedBrakeTorque *= 0.2f;
                wheelCollider.suspensionDistance *= 1.1f;
            }
            aveDragBeyondMaxSpeed *= 0.15f;
            // Levels 1 to 4 share one set of multipliers, and level 5 raises top speed slightly
            // more. Level 6 and any other level get only the general adjustments above.
            switch (Level)
            {
                case 1:
                    maxMassPerWheeel *= 1.25f;
                    maxRPM *= 1.03f;
                    maxRPMHeavy *= 1.03f;
                    break;
                case 2:
                    maxMassPerWheeel *= 1.25f;
                    maxRPM *= 1.03f;
                    maxRPMHeavy *= 1.03f;
                    break;
                case 3:
                    maxMassPerWheeel *= 1.25f;
                    maxRPM *= 1.03f;
                    maxRPMHeavy *= 1.03f;
                    break;
                case 4:
                    maxMassPerWheeel *= 1.25f;
                    maxRPM *= 1.03f;
                    maxRPMHeavy *= 1.03f;
                    break;
                case 5:
                    maxMassPerWheeel *= 1.25f;
                    maxRPM *= 1.069f;
                    maxRPMHeavy *= 1.07f;
                    break;
            }
            if (!steerable)
            {
                maxMassPerWheeel *= 1.1f;
            }
        }
        // The heavy top speed never exceeds the light one. With 100 for both at Level 1, maxRPM
        // becomes 185.4 and maxRPMHeavy becomes 211.15, which is then cut to 185.4.
        if (maxRPMHeavy > maxRPM)
        {
            maxRPMHeavy = maxRPM;
        }
        // Snapshots are taken after tuning. LevelUp scales from the _initial values, so repeated
        // overclock changes do not compound.
        oc_maxRPM = maxRPM;
        oc_maxRPMHeavy = maxRPMHeavy;
        _initialMaxRpm = maxRPM;
        _initialMaxRpmHeavy = maxRPMHeavy;
    }

    private void UpdateCarryMass()
    {
        if (massMinSpeed != massMaxSpeed)
        {
            // Inverse width of the carry-mass range, scaled by the modifier: the defaults 20 and 5
            // with multiplier 1 give 1/15. Equal endpoints fall back to 1.
            invMassRange = 1f / (massMinSpeed * carrymassModifierValue - massMaxSpeed * carrymassModifierValue);
        }
        else
        {
            invMassRange = 1f;
        }
    }

    private void OnDisable()
    {
        // Restores the collider's starting local rotation, so any rotation applied while enabled
        // does not carry into the next enable.
        wheelColliderTransform.localRotation = wheelColliderTransformOriginalLocalRotation;
    }

    private void Start()
    {
        // Caches the cube's mass from its CubeInstance, then halves the radius of every child
        // sphere collider and gives each an indexed name.
        CubeInstance component = GetComponent<CubeInstance>();
        wheelMass = component.mass;
        SphereCollider[] componentsInChildren = GetComponentsInChildren<SphereCollider>();
        int num = 0;
        SphereCollider[] array = componentsInChildren;
        foreach (SphereCollider sphereCollider in array)
        {
            sphereCollider.gameObject.name = $"WheelSphere COLLIDER {num++}";
            sphereCollider.radius *= 0.5f;
        }
    }

    internal void UpdateLoad()
    {
        // Fraction of maxTorque being applied. With a non-positive maxTorque the inverse stays 1,
        // so load is the raw absolute torque.
        _load = Mathf.Abs(wheelCollider.motorTorque) * _invMaxTorque;
    }

    public void LevelUp(OverclockerLevelData levelData)
    {
        oc_maxRPM = _initialMaxRpm * levelData.wheelTopSpeed;
        oc_maxRPMHeavy = _initialMaxRpmHeavy * levelData.wheelTopSpeed;
    }

    public int GetLevel()
    {
        return Level;
    }

    public float GetLoad()
    {
        return _load;
    }

    public float GetMaxRPM()
    {
        return maxRPM;
    }

    public float GetWheelSpin()
    {
        wheelCollider.GetGroundHit(out _hit);
        // Sideways slip is used unclamped while forward slip is limited to [0, 1], and the larger
        // of the two is returned.
        float num = Mathf.Abs(_hit.sidewaysSlip);
        float num2 = Mathf.Clamp(Mathf.Abs(_hit.forwardSlip), 0f, 1f);
        return Mathf.Max(num, num2);
    }

    public override string ToString()
    {
        return base.ToString() + $"[Level: {Level}, Steerable: {steerable}, Motorized: {motorized}]";
    }
}
