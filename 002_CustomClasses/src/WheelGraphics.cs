/*
 * Drives the visible parts of a wheel cube from its WheelCollider on each late tick. It raycasts
 * to place the wheel along the suspension, turns the steering node, spins the wheel mesh by the
 * collider's rpm and ticks the suspension arm effects. Start caches the collider, rigidbody,
 * radius and suspension reach, and attaches SuspensionLookAt and SuspensionStretch components to
 * whichever arm transforms are assigned. OnEnable and OnDisable add the object to and remove it
 * from the late tick list, and OnDisable also restores the mesh's starting rotation.
 */
using Framework.Tick;
using Simulation;
using Svelto.DataStructures;
using UnityEngine;

public sealed class WheelGraphics : MonoBehaviour, IDisableOffScreen, IWheelRpmProvider, ILateTickable
{
    public Transform wheelToRotate;
    public Transform wheelVerticlePosition;
    public Transform lowerSuspensionArmLook;
    public Transform lowerSuspensionStretchTarget;
    public Transform upperSuspensionArmLook;
    public Transform upperSuspensionArmWheelSide;
    public Transform steeringNode;
    public Transform baseRotation;

    [HideInInspector]
    public Vector3 rotateAxis = -Vector3.forward;

    [HideInInspector]
    public Vector3 suspensionMovementDirection = Vector3.up;

    private Transform T;
    private WheelCollider wheelCollider;
    private Rigidbody _rb;

    private float _invCircumfrence = 1f;

    private Transform _wheelColliderTransform;
    private float _distanceToGround;
    private float _colliderOffset;

    private float _radius;
    private float _fullSuspensionDistance;

    private float _rpm;

    private RaycastHit _raycastHit;

    FasterList<ISuspensionEffect> _suspensionEffects = new FasterList<ISuspensionEffect>();
    Quaternion _wheelToRotateOriginalLocalRotation;

    public float RPM { get { return _rpm; } }

    internal void InitialiseFromCube(CubeWheel cubeWheel)
    {
        // Mirrors the wheel mesh by flipping the sign of its local y scale when this object is
        // yawed past 180 degrees and the cube is level 5 or higher. A second call would flip it
        // back.
        if (wheelToRotate != null && transform.localEulerAngles.y > 180 && cubeWheel.Level >= 5)
        {
            Vector3 localScale = wheelToRotate.transform.localScale;
            localScale.y *= -1;

            wheelToRotate.localScale = localScale;
        }
    }

    void Start()
    {
        T = GetComponent<Transform>();

        CubeWheel cw = GetComponentInChildren<CubeWheel>();
        wheelCollider = cw.wheelCollider;
        _wheelColliderTransform = wheelCollider.transform;
        _rb = transform.parent.rigidbody;

        if (wheelVerticlePosition != null)
        {
            // Signed distance along this object's up from the collider to the vertical position
            // node at start. It is added back each tick, so the node keeps that offset.
            _colliderOffset = Vector3.Dot(wheelVerticlePosition.position - _wheelColliderTransform.position, T.up);
        }

        if (upperSuspensionArmWheelSide != null && upperSuspensionArmLook != null)
        {
            SuspensionLookAt lookScript = upperSuspensionArmWheelSide.gameObject.AddComponent<SuspensionLookAt>();
            lookScript.InitialiseLook(upperSuspensionArmLook, baseRotation);
            this._suspensionEffects.Add(lookScript);
        }

        if (upperSuspensionArmLook != null && wheelVerticlePosition != null)
        {
            SuspensionLookAt lookScript = upperSuspensionArmLook.gameObject.AddComponent<SuspensionLookAt>();
            lookScript.InitialiseLook(wheelVerticlePosition, baseRotation);
            this._suspensionEffects.Add(lookScript);
        }

        if (lowerSuspensionArmLook != null)
        {
            if (wheelVerticlePosition != null)
            {
                SuspensionLookAt lookScript = lowerSuspensionArmLook.gameObject.AddComponent<SuspensionLookAt>();
                lookScript.InitialiseLook(wheelVerticlePosition, baseRotation, true);
                this._suspensionEffects.Add(lookScript);
            }

            SuspensionStretch stretchScript = lowerSuspensionArmLook.gameObject.AddComponent<SuspensionStretch>();
            stretchScript.InitialiseStretch(lowerSuspensionStretchTarget);
            this._suspensionEffects.Add(stretchScript);
        }

        Vector3 scale = _wheelColliderTransform.lossyScale;
        float wheelScale = scale.x;

        // Only the x component of the collider's lossy scale is used. Example: radius 0.5,
        // suspensionDistance 0.3 and multiplier 1.5 at scale 2 give _radius 1, an extent of 0.9
        // and a raycast length of 1.9.
        float suspensionMaxDistanceExtent = wheelCollider.suspensionDistance * wheelScale * cw.gfxSuspensionMaxExtentMult;

        _radius = wheelCollider.radius * wheelScale;
        _fullSuspensionDistance = _radius + suspensionMaxDistanceExtent;

        if (_radius > 0)
        {
            _invCircumfrence = 1f / (2 * Mathf.PI * _radius);
        }

        CubeWheel cubeWheel = GetComponent<CubeWheel>();

        if (cubeWheel != null)
        {
            InitialiseFromCube(cubeWheel);
        }

        if (this.wheelToRotate != null)
        {
            // Captured after InitialiseFromCube, which changes only scale, so OnDisable can put
            // this rotation back.
            _wheelToRotateOriginalLocalRotation = this.wheelToRotate.localRotation;
        }
    }

    void OnEnable()
    {
        TickBehaviour.Instance.AddLate(this);
    }

    void OnDisable()
    {
        if (this.wheelToRotate != null)
        {
            this.wheelToRotate.localRotation = this._wheelToRotateOriginalLocalRotation;
        }
        TickBehaviour.Instance.RemoveLate(this);
    }

    public void LateTick(float deltaTime)
    {
        // Skips ticks until Start has found the collider and parent rigidbody, and skips ticks
        // with no elapsed time.
        if (deltaTime > 0 && wheelCollider != null && _rb != null)
        {
            UpdateWheelGFX(deltaTime);
        }
    }

    private void UpdateWheelGFX(float deltaTime)
    {
        Vector3 wheelForward = T.forward;

        if(Physics.Raycast(_wheelColliderTransform.position, -wheelForward, out _raycastHit, _fullSuspensionDistance, GameLayers.WHEEL_RAYCAST))
        {
            _distanceToGround = _raycastHit.distance;
        }
        else
        {
            _distanceToGround = _fullSuspensionDistance;
        }

        // This ray is for debugging only. On a miss its length is whatever distance the previous
        // hit left in _raycastHit.
        Debug.DrawRay(_wheelColliderTransform.position, Vector3.down * _raycastHit.distance, Color.red);

        // Example: with _radius 1, a hit at 0.6 gives 0.4; a miss at reach 1.9 gives -0.9, which
        // puts the wheel below the collider.
        float heightFromGround = _radius - Mathf.Clamp(_distanceToGround, 0, _fullSuspensionDistance);

        if (wheelVerticlePosition != null)
        {
            // The angle between gravity and -forward is scaled by 1.5571 and capped at 180. Any
            // part above 92.5, divided by 87.5, shrinks the direction. At 90 degrees, 140.1 - 92.5
            // = 47.6 gives 0.544, so the offset is scaled by about 0.456. At the cap the direction
            // reaches zero.
            float rotationTowards = Vector3.Angle(Physics.gravity, -wheelForward) * 1.5571f;

            if (rotationTowards > 180)
            {
                rotationTowards = 180;
            }

            Vector3 verticleDirection = wheelForward;

            if (rotationTowards > 92.5f)
            {
                rotationTowards -= 92.5f;
                verticleDirection -= wheelForward * (rotationTowards / 87.5f);
            }
            Vector3 vPos = _wheelColliderTransform.position + T.up * _colliderOffset + verticleDirection * heightFromGround;

            wheelVerticlePosition.position = vPos;
        }

        if (steeringNode != null)
        {
            steeringNode.localRotation = Quaternion.AngleAxis(wheelCollider.steerAngle, Vector3.up);
        }

        if (wheelToRotate != null)
        {
            _rpm = wheelCollider.rpm;

            if (Mathf.Abs(_rpm) > 1)
            {
                // rpm * 0.016667 gives revolutions per second, and times 360 and deltaTime gives
                // this frame's degrees: 120 rpm at 0.02 s turns 14.4 degrees. _rpm is refreshed
                // only when wheelToRotate is set.
                wheelToRotate.Rotate(rotateAxis, ((_rpm * 0.016667f) * (360f) * deltaTime), Space.Self);
            }
        }

        foreach (var effect in _suspensionEffects)
        {
            // Effects tick in the order Start added them, and disabled ones are skipped.
            if (effect.enabled)
            {
                effect.OnTick(deltaTime);
            }
        }
    }
}
