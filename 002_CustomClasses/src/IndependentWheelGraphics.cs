/*
 * Drives the visible motion of one wheel from how its transform actually moves, not from physics
 * output. Each late tick it estimates forward travel along the driving seat's forward axis, eases
 * the steering angle from remote input, lowers the wheel to a raycast ground distance, spins the
 * mesh at an RPM derived from that travel, and ticks attached suspension effects.
 * InitialiseFromWheelGraphics must run before Start and the first tick, because Start reads the
 * radius and transforms it sets and LateTick skips all work while the driving seat is null. Audio
 * and overclocking read the resulting RPM, load and level.
 */
using Svelto.DataStructures;
using UnityEngine;

public sealed class IndependentWheelGraphics : MonoBehaviour, IDisableOffScreen, Simulation.IWheelRpmProvider, Simulation.ICubeWheelAudioProvider, Framework.Tick.ILateTickable, Simulation.IOverclockable, Simulation.IOverclockableForRemotePlayer
{
	private void Awake()
	{
		this.T = base.transform;
	}

	public float RPM
	{
		get
		{
			return this._rpm;
		}
	}

	public bool IsMotorized
	{
		get
		{
			return this._motorized;
		}
	}

	public GameObject CubeGameObject { get; private set; }

	/// <summary>
	/// Scales from the stored original, so repeated level-ups do not compound: an original of 105
	/// with wheelTopSpeed 1.2 gives 126 every time.
	/// </summary>
	public void LevelUp(OverclockerLevelData levelData)
	{
		this._maxRpm = this._originalMaxRpm * levelData.wheelTopSpeed;
	}

	/// <summary>
	/// Converts collider sizes to world scale using only the x lossy scale: collider radius 0.5 at
	/// scale 2 gives _radius 1, and suspension 0.2 with extent multiplier 1.5 gives 0.6, so
	/// _fullSuspensionDistance is 1.6.
	/// </summary>
	internal void InitialiseFromWheelGraphics(int cubeOwner, CubeWheel cubeWheel, WheelGraphics wheelGraphics, WheelCollider wheelCollider, Transform drivingSeat, MachineInputWrapperRemoteClient wrapper, PlayerModifierContainer modifierContainer, CameraHelper cameraHelper)
	{
		this.CubeGameObject = base.gameObject;
		this._ownerId = cubeOwner;
		this._cameraHelper = cameraHelper;
		this.inputWrapper = wrapper;
		this.wheelToRotate = wheelGraphics.wheelToRotate;
		// Kept so OnDisable can reset the spun mesh to its rest pose.
		if (this.wheelToRotate != null) this._wheelToRotateOriginalLocalRotation = this.wheelToRotate.localRotation;
		this.wheelVerticalTransform = wheelGraphics.wheelVerticlePosition;
		this.wheelVerticalTransformParent = wheelGraphics.wheelVerticlePosition.parent;
		this._wheelVerticalTransformOriginalLocalPosition = this.wheelVerticalTransform.localPosition;
		this.lowerSuspensionArmLook = wheelGraphics.lowerSuspensionArmLook;
		this.lowerSuspensionStretchTarget = wheelGraphics.lowerSuspensionStretchTarget;
		this.upperSuspensionArmLook = wheelGraphics.upperSuspensionArmLook;
		this.upperSuspensionArmWheelSide = wheelGraphics.upperSuspensionArmWheelSide;
		if (cubeWheel.steerable)
		{
			this.steeringNode = wheelGraphics.steeringNode;
		}
		this.baseRotation = wheelGraphics.baseRotation;
		this._drivingSeat = drivingSeat;
		Vector3 lossyScale = wheelCollider.transform.lossyScale;
		float x = lossyScale.x;
		float suspensionDistance = wheelCollider.suspensionDistance;
		float num = suspensionDistance * x * cubeWheel.gfxSuspensionMaxExtentMult;
		this._radius = wheelCollider.radius * x;
		this._fullSuspensionDistance = this._radius + num;
		this._maxSteeringAngle = cubeWheel.maxSteeringAngle;
		// A wheel whose up points against the seat's right sits on the other side, and UpdateSpeed
		// negates its speed.
		this._oppositeDrivingSeat = (Vector3.Dot(this.T.up, this._drivingSeat.right) < 0f);
		Vector3 localPosition = this.T.localPosition;
		float z = localPosition.z;
		Vector3 localPosition2 = this._drivingSeat.localPosition;
		// Wheels behind the seat get a negated steer angle in DoWheelRotation.
		this._behindDrivingSeat = (z < localPosition2.z);
		this._motorized = cubeWheel.motorized;
		this._wheelLevel = cubeWheel.Level;
		// Allows 5% over the cube's rated maximum.
		this._originalMaxRpm = cubeWheel.maxRPM * 1.05f;
		this._maxRpm = this._originalMaxRpm;
		wheelGraphics.InitialiseFromCube(cubeWheel);
		// A level divided by itself is 1, so _minVel is 0.04, doubled to 0.08 above level 6.
		this._minVel = 0.04f * (cubeWheel.Level / this._wheelLevel * 1f);
		if (this._wheelLevel > 6)
		{
			this._minVel *= 2f;
		}
		if (this.steeringNode != null)
		{
			// Until this callback runs, _steerAngleModifier keeps its default 0, which makes the
			// drawn steer angle 0.
			modifierContainer.AddListener(this._ownerId, 121001, new OnModifierChanged(this.OnSteerMultiplierChanged), false);
		}
	}

	private void OnSteerMultiplierChanged(int modifierId, float value)
	{
		this._steerAngleModifier = value;
	}

	private void Start()
	{
		this._raycastLayer = GameLayers.ENVIRONMENT;
		// Each look effect is added only when both of its transforms exist; the lower arm always
		// gets a stretch effect when it exists, even without a vertical transform.
		if (this.upperSuspensionArmWheelSide != null && this.upperSuspensionArmLook != null)
		{
			SuspensionLookAt suspensionLookAt = this.upperSuspensionArmWheelSide.gameObject.AddComponent<SuspensionLookAt>();
			suspensionLookAt.InitialiseLook(this.upperSuspensionArmLook, this.baseRotation, false);
			this._suspensionEffects.Add(suspensionLookAt);
		}
		if (this.upperSuspensionArmLook != null && this.wheelVerticalTransform != null)
		{
			SuspensionLookAt suspensionLookAt2 = this.upperSuspensionArmLook.gameObject.AddComponent<SuspensionLookAt>();
			suspensionLookAt2.InitialiseLook(this.wheelVerticalTransform, this.baseRotation, false);
			this._suspensionEffects.Add(suspensionLookAt2);
		}
		if (this.lowerSuspensionArmLook != null)
		{
			if (this.wheelVerticalTransform != null)
			{
				SuspensionLookAt suspensionLookAt3 = this.lowerSuspensionArmLook.gameObject.AddComponent<SuspensionLookAt>();
				suspensionLookAt3.InitialiseLook(this.wheelVerticalTransform, this.baseRotation, true);
				this._suspensionEffects.Add(suspensionLookAt3);
			}
			SuspensionStretch suspensionStretch = this.lowerSuspensionArmLook.gameObject.AddComponent<SuspensionStretch>();
			suspensionStretch.InitialiseStretch(this.lowerSuspensionStretchTarget);
			this._suspensionEffects.Add(suspensionStretch);
		}
		// With radius 0 the inverse circumference keeps its default of 1.
		if (this._radius > 0f)
		{
			this._invCircumfrence = 1f / (6.28318548f * this._radius);
		}
	}

	public void LateTick(float deltaSec)
	{
		// Skipping zero-length ticks keeps DoWheelRotation from dividing by deltaSec; a null seat
		// means initialisation has not run.
		if (deltaSec > 0f && this._drivingSeat != null)
		{
			this.UpdateSpeed();
			if (this.inputWrapper != null && this.steeringNode != null)
			{
				this.UpdateRotation(deltaSec);
			}
			this.UpdateWheelGFX(deltaSec);
		}
	}

	private void UpdateRotation(float deltaSec)
	{
		// The threshold is float.Epsilon, so any nonzero input steers; with no input the angle
		// eases back toward 0.
		if (Mathf.Abs(this.inputWrapper.horizontalAxis) > 1.401298E-45f)
		{
			this._steerAngle += WheelManager.steeringSpeed * this.inputWrapper.horizontalAxis * deltaSec * 0.1f;
		}
		else
		{
			this._steerAngle = Mathf.Lerp(this._steerAngle, 0f, WheelManager.steeringSpeed * deltaSec * 0.2f);
		}
		// The clamped angle is stored; the modifier is applied when the wheel is drawn.
		this._steerAngle = Mathf.Clamp(this._steerAngle, -3.33f, 3.33f);
	}

	private void UpdateSpeed()
	{
		// Displacement this tick, not a rate; DoWheelRotation divides by deltaSec.
		this._speed = Vector3.Dot(this.T.position - this._prevPos, this._drivingSeat.forward);
		// A nearly still wheel under throttle gets a small displacement of forwardAxis × _minVel ×
		// timeScale, so it keeps turning.
		if (Mathf.Abs(this._speed) < this._minVel && Mathf.Abs(this.inputWrapper.forwardAxis) > 1.401298E-45f)
		{
			this._speed = this.inputWrapper.forwardAxis * this._minVel * TimeC.timeScale;
		}
		if (this._oppositeDrivingSeat)
		{
			this._speed = -this._speed;
		}
		// Stored after use so the next tick measures only its own movement.
		this._prevPos = this.T.position;
	}

	private void UpdateWheelGFX(float deltaSec)
	{
		// For radius 0.5 the cutoff is 100: beyond it only spinning is updated, and beyond 200
		// nothing.
		float num = 90f + this._radius * 20f;
		float distanceFromMachine = this._cameraHelper.GetDistanceFromMachine(TargetType.Player, this._ownerId, true);
		if (distanceFromMachine > num)
		{
			if (distanceFromMachine < num * 2f)
			{
				this.DoWheelRotation(deltaSec);
			}
			return;
		}
		// The ray reaches one radius past full extension; a miss treats the suspension as fully
		// extended.
		if (Physics.Raycast(this.T.position, Vector3.down, out this._raycastHit, this._fullSuspensionDistance + this._radius, this._raycastLayer))
		{
			this._distanceToGround = this._raycastHit.distance;
		}
		else
		{
			this._distanceToGround = this._fullSuspensionDistance;
		}
		if (this.wheelVerticalTransform != null)
		{
			// The rest point in parent space is lowered along seat up by distance minus radius:
			// ground at 0.8 with radius 0.5 drops the wheel 0.3, and ground closer than the radius
			// raises it.
			float num2 = Mathf.Clamp(this._distanceToGround, 0f, this._fullSuspensionDistance);
			Vector3 b = this.wheelVerticalTransformParent.TransformPoint(this._wheelVerticalTransformOriginalLocalPosition);
			Vector3 position = b - (num2 - this._radius) * this._drivingSeat.up;
			this.wheelVerticalTransform.position = position;
		}
		this.DoWheelRotation(deltaSec);
		// Effects run only after the wheel transform has moved this tick.
		foreach (ISuspensionEffect suspensionEffect in this._suspensionEffects)
		{
			if (suspensionEffect.enabled)
			{
				suspensionEffect.OnTick(deltaSec);
			}
		}
	}

	private void DoWheelRotation(float deltaSec)
	{
		if (this.steeringNode != null)
		{
			// The same clamped angle is applied, negated for wheels behind the seat.
			if (this._behindDrivingSeat)
			{
				// The stored angle is within ±3.33, scaled by the modifier, so ×10 gives up to about
				// ±33° times the modifier before the per-wheel limit.
				float num = Mathf.Clamp(this._steerAngle * this._steerAngleModifier * IndependentWheelGraphics.STEER_SCALE, -this._maxSteeringAngle, this._maxSteeringAngle);
				this.steeringNode.localRotation = Quaternion.AngleAxis(-num, Vector3.up);
			}
			else
			{
				float num2 = Mathf.Clamp(this._steerAngle * this._steerAngleModifier * IndependentWheelGraphics.STEER_SCALE, -this._maxSteeringAngle, this._maxSteeringAngle);
				this.steeringNode.localRotation = Quaternion.AngleAxis(num2, Vector3.up);
			}
		}
		if (this.wheelToRotate != null)
		{
			// Travel per tick over deltaSec is metres per second, times 60 per minute, times
			// inverse circumference: 0.1 over 0.02 is 5 m/s, radius 0.5 gives about 95.5 RPM. Only
			// the upper bound is capped.
			this._rpm = Mathf.Min(this._maxRpm, this._speed * 60f * this._invCircumfrence / deltaSec);
			// Smoothed value feeds GetLoad only.
			this._rpmLerped = Mathf.Lerp(this._rpmLerped, this._rpm, 8f * deltaSec);
			// 0.016667 turns RPM into turns per second, ×360 into degrees; level 6 meshes spin
			// about local x, others about z.
			if (this._wheelLevel == 6)
			{
				this.wheelToRotate.Rotate(Vector3.right, this._rpm * 0.016667f * 360f * deltaSec, Space.Self);
				return;
			}
			this.wheelToRotate.Rotate(Vector3.forward, this._rpm * 0.016667f * 360f * deltaSec, Space.Self);
		}
	}

	private void OnEnable()
	{
		// Resetting _prevPos stops the first tick after re-enabling from seeing the whole jump as
		// speed.
		TickBehaviour.Instance.AddLate(this);
		this._prevPos = this.T.position;
	}

	private void OnDisable()
	{
		TickBehaviour.Instance.RemoveLate(this);
		if (this.wheelToRotate != null) this.wheelToRotate.localRotation = this._wheelToRotateOriginalLocalRotation;
	}

	public int GetLevel()
	{
		return this._wheelLevel;
	}

	public float GetLoad()
	{
		// Smoothed RPM of 200 gives a load of 20.
		return Mathf.Abs(this._rpmLerped) * 0.1f;
	}

	public float GetMaxRPM()
	{
		return this._maxRpm;
	}

	public float GetWheelSpin()
	{
		// RPM 10 with full throttle gives 1500 + 2 = 1502.
		return Mathf.Abs(this._rpm) * 150f + Mathf.Abs(this.inputWrapper.forwardAxis * 2f);
	}

	private CameraHelper _cameraHelper;

	private Transform wheelToRotate;

	private Transform wheelVerticalTransform;

	private Transform wheelVerticalTransformParent;

	private Transform lowerSuspensionArmLook;

	private Transform lowerSuspensionStretchTarget;

	private Transform upperSuspensionArmLook;

	private Transform upperSuspensionArmWheelSide;

	private Transform steeringNode;

	private Transform baseRotation;

	private float _distanceToGround;

	private int _raycastLayer;

	private float _radius;

	private float _rpm;

	private float _rpmLerped;

	/// <summary>
	/// Default used when the radius is 0.
	/// </summary>
	private float _invCircumfrence = 1f;

	private RaycastHit _raycastHit;

	private Vector3 _prevPos;

	private float _speed;

	private float _steerAngle;

	private float _maxSteeringAngle;

	/// <summary>
	/// Default until InitialiseFromWheelGraphics overwrites it.
	/// </summary>
	private float _fullSuspensionDistance = 0.32f;

	private Transform _drivingSeat;

	private FasterList<ISuspensionEffect> _suspensionEffects = new FasterList<ISuspensionEffect>();

	private bool _oppositeDrivingSeat;

	private bool _behindDrivingSeat;

	private const float STEER_SCALE = 10f;

	private int _ownerId;

	private float _minVel;

	private bool _motorized;

	private int _wheelLevel;

	private float _maxRpm;

	private float _originalMaxRpm;

	/// <summary>
	/// Default 0 until the modifier listener fires.
	/// </summary>
	private float _steerAngleModifier;

	/// <summary>
	/// Cached in Awake and used by every position and direction read.
	/// </summary>
	private Transform T;

	private MachineInputWrapperRemoteClient inputWrapper;

	private Quaternion _wheelToRotateOriginalLocalRotation;

	private Vector3 _wheelVerticalTransformOriginalLocalPosition;
}
