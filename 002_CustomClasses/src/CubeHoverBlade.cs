/*
 * Simulates one hover unit acting on a machine's shared rigidbody. Each physics step it finds
 * ground distance with a downward raycast from the thrust point and derives mass ratios from the
 * rigidbody mass and blade count. It then adds lift, vertical damping, lateral thrust or braking
 * and slope push into two force accumulators, which are applied together at the end of
 * FixedUpdate. Update reads the CubeInput component this blade adds to itself, remaps that input
 * to the blade's facing, and moves the desired hover height the force steps aim for. A
 * HoverBladeManager supplies the speed modifier and must be assigned before the first physics step
 * reads it. Blades without firstHoverBlade skip the whole-body sideways and angular drag.
 */
using UnityEngine;

using Fabric;
using Simulation;

internal sealed class CubeHoverBlade : MonoBehaviour, IDisableOffScreen, IRemoteMultiplayer, Simulation.IPausableFunctionalCube, Simulation.IOverclockable, ISkipCubeCombining
{
	[Svelto.IoC.Inject(true)]
	private ARBlinkData blinkData { get; set; }

	/// <summary>
	/// ProcessMassRatio divides the rigidbody mass by this count to get the load per blade, so it
	/// must be above zero before physics steps run.
	/// </summary>
	internal int numHoverBlades
	{
		private get;
		set;
	}

	internal float speedModifier
	{
		get
		{
			return this.manager._speedModifier;
		}
	}

	internal bool firstHoverBlade
	{
		private get;
		set;
	}

	public int Level = 1;

	public float idealMass;

	public float maxHoverHeight;

	/// <summary>
	/// Copy of maxHoverHeight taken at the end of Awake, after any heavy-blade bonus has been
	/// added.
	/// </summary>
	internal float maxHoverHeightOriginal;

	internal float otherHoverHeightBonus;

	public float maxHoverForce;

	public float maxLateralForce;

	public float maxLateralVelocity;

	public float maxLateralVelocityHeavy;

	public float massLight;

	public float massHeavy;

	public float sideThrustRatio;

	public float hoverThreshold;

	public float hoverDamping;

	public float lateralForwardsDamping;

	public float lateralSidewaysDamping;

	public Transform thrustTransform;

	public float heightChangeSpeed;

	public float hillSlideForce;

	public float brakeScalar;

	/// <summary>
	/// Scales hover lift and positive lateral thrust; its value is only read in this class.
	/// </summary>
	public DiminishingReturnsScalar diminishingReturns;

	private RaycastHit _raycastHit;

	private float _distToGround;

	private Vector3 _currentVelocity;

	private float _currentSpeed;

	private Vector3 _lastPosition;

	private float _hoverForce;

	private Vector3 _inputVector;

	private Vector3 _compositePosForce;

	private Vector3 _compositeBodyForce;

	private bool _xIsSideways;

	private CubeFace _facingDirection;

	private float _massPerBlade = 1f;

	private float _massRatio = 1f;

	private float _massRatioToHeavyMass = 1f;

	private float _maxHoverAccn = 1f;

	private float _maxLateralAccn = 1f;

	private float _invHoverThreshold = 1f;

	private float _invMaxLatVel = 1f;

	/// <summary>
	/// Vertical offset of the thrust point above the centre of mass, sampled once in Start;
	/// ProcessDistanceToGround compares the live offset against it to correct for tilt.
	/// </summary>
	private float _initialYDistToCOM;

	private float _invIdealMass;

	private Vector3 _thrustPosition;

	private Transform _rigidBodyTransform;

	private bool _functionalEnabled = true;

	private Transform T;

	internal bool alive = true;

	private float _initialMaxLateralVelocity;

	private float _initialMaxLateralVelocityHeavy;

	private float startTime;

	internal bool isMegaBlade;

	public bool isRemotePlayer
	{
		private get;
		set;
	}

	internal CubeInput cubeInput
	{
		get;
		private set;
	}

	public bool xInputFlipped
	{
		private get;
		set;
	}

	/// <summary>
	/// Setting the face also caches _xIsSideways: Front and Back faces damp the right axis with
	/// lateralSidewaysDamping and the up axis with lateralForwardsDamping, while other faces swap
	/// the two.
	/// </summary>
	public CubeFace facingDirection
	{
		private get
		{
			return this._facingDirection;
		}
		set
		{
			this._facingDirection = value;
			this._xIsSideways = (this._facingDirection == CubeFace.Front || this._facingDirection == CubeFace.Back);
		}
	}

	public int raycastLayer
	{
		get;
		private set;
	}

	public Rigidbody RB
	{
		get;
		private set;
	}

	internal HoverBladeManager manager
	{
		private get;
		set;
	}

	/// <summary>
	/// Start of the activation ramp: FixedUpdate's multiplier holds at 0.4 until about 0.53 s after
	/// this time and reaches 1 at about 1.33 s.
	/// </summary>
	private float _timeLastActivated;

	private float _activationForceMult;

	private Vector3 _rawInput;

	private Vector3 _previousRawInput;

	internal DiminishingReturnsScalar brakeDiminishingReturns;

	private float _brakeMultiplier = BRAKE_FORCE;

	private float arBlinkMult = 1f;

	public float desiredHoverHeight
	{
		get;
		private set;
	}

	/// <summary>
	/// Smoothed lift fraction from 0 to 1, eased toward GetDistanceRatio each step.
	/// </summary>
	private float _hoverForceDistRatio;

	/// <summary>
	/// Per-step multiplier on yaw velocity at full strength; 0.9 removes 10% each step.
	/// </summary>
	private float _angularVelDragEffect = ANGULAR_VELOCITY_DRAG_EFFECT;

	/// <summary>
	/// Per-step multiplier on local x velocity; 0.98 removes 2% each step.
	/// </summary>
	private float _velDragEffect = SIDEWAYS_VELOCITY_DRAG_EFFECT;

	private const float STARTING_HOVER_HEIGHT = 0.3333f;

	private const float BRAKE_FORCE = 1800f;

	public InterpollationCurve brakeCurve = InterpollationCurve.InverseSine;

	private const float ANGULAR_VELOCITY_DRAG_EFFECT = 0.9f;

	private const float SIDEWAYS_VELOCITY_DRAG_EFFECT = 0.98f;

	public RaycastHit GetHit()
	{
		return this._raycastHit;
	}

	/// <summary>
	/// Both accumulators are zeroed every FixedUpdate after the startup check, so this reads zero
	/// on steps where the blade was remote, kinematic or disabled.
	/// </summary>
	public Vector3 GetCompositeForce()
	{
		return this._compositePosForce + this._compositeBodyForce;
	}

	public float GetDistToFloor()
	{
		return this._distToGround;
	}

	/// <summary>
	/// Only a false-to-true change restarts the activation ramp and reseeds the smoothed lift ratio
	/// from the current distance; repeated enable calls keep the running ramp.
	/// </summary>
	public void SetFunctionalsEnabled(bool enabled)
	{
		if (enabled && this._functionalEnabled != enabled)
		{
			this._timeLastActivated = TimeC.timeSinceLevelLoad;
			this._hoverForceDistRatio = this.GetDistanceRatio();
		}
		this._functionalEnabled = enabled;
	}

	/// <summary>
	/// Scales from the speeds captured in Awake, so repeated calls do not compound: an initial 0.36
	/// with hoverbladeTopSpeed 1.1 gives 0.396. The heavy speed is capped at the light one, and
	/// ProcessMassRatio recomputes _invMaxLatVel on the next step.
	/// </summary>
	public void LevelUp(OverclockerLevelData levelData)
	{
		this.maxLateralVelocity = this._initialMaxLateralVelocity * levelData.hoverbladeTopSpeed;
		this.maxLateralVelocityHeavy = this._initialMaxLateralVelocityHeavy * levelData.hoverbladeTopSpeedHeavy;
		this._invMaxLatVel = 1f / this.maxLateralVelocity;
		if (this.maxLateralVelocityHeavy > this.maxLateralVelocity)
		{
			this.maxLateralVelocityHeavy = this.maxLateralVelocity;
		}
	}

	private void Awake()
	{
		this.brakeDiminishingReturns = new DiminishingReturnsScalar();
		this.brakeDiminishingReturns.numValidItems = 6;
		this.brakeDiminishingReturns.numItemsMinScale = 12;
		this.brakeDiminishingReturns.diminishingReturnsStart = 1f;
		// An idealMass above 1400 takes the heavy path, scaling the inspector values and setting
		// isMegaBlade, which changes lift clamping, the activation ramp and the minimum height.
		// Lighter blades get fixed damping, lateral force at 80% of hover force, and per-level
		// speeds.
		if (this.idealMass > 1400f)
		{
			this.otherHoverHeightBonus = 7.9f;
			this.maxHoverHeight += 0.100f;
			this.massLight *= 2.8f;
			this.massHeavy *= 5.5f;
			this.hoverDamping *= 4f;
			this.maxHoverForce *= 2.25f;
			this.maxLateralForce *= 5f;
			this.sideThrustRatio *= 1.5f;
			this.hillSlideForce *= 1.01f;
			this.isMegaBlade = true;
		}
		else
		{
			this.hoverDamping = 1600f;
			this.maxLateralForce = this.maxHoverForce * 0.8f;
			// A Level outside 1 to 5 keeps the inspector speeds.
			switch (this.Level)
			{
				case 1:
					this.maxLateralVelocity = 0.36f;
					this.maxLateralVelocityHeavy = 0.30f;
					this.massHeavy *= 1.02f;
					break;
				case 2:
					this.maxLateralVelocity = 0.365f;
					this.maxLateralVelocityHeavy = 0.305f;
					this.massHeavy *= 1.02f;
					break;
				case 3:
					this.maxLateralVelocity = 0.37f;
					this.maxLateralVelocityHeavy = 0.31f;
					this.massHeavy *= 1.02f;
					break;
				case 4:
					this.maxLateralVelocity = 0.375f;
					this.maxLateralVelocityHeavy = 0.315f;
					this.massHeavy *= 1.02f;
					break;
				case 5:
					this.maxLateralVelocity = 0.38f;
					this.maxLateralVelocityHeavy = 0.32f;
					this.massHeavy *= 1.02f;
					break;
			}
		}
		// Runs after both paths, so a heavy blade ends at 1.01 times 0.3, about 0.303 of its
		// inspector slide force.
		this.hillSlideForce *= 0.3f;
		this.cubeInput = base.gameObject.AddComponent<CubeInput>();
		this.T = base.transform;
		// Ground raycasts hit only the terrain and props layers.
		this.raycastLayer = (1 << GameLayers.TERRAIN | 1 << GameLayers.PROPS);
		// A non-positive idealMass or hoverThreshold falls back to a reciprocal of 1, avoiding a
		// division by zero.
		if (this.idealMass > 0f)
		{
			this._invIdealMass = 1f / this.idealMass;
		}
		else
		{
			this._invIdealMass = 1f;
		}
		if (this.hoverThreshold > 0f)
		{
			this._invHoverThreshold = 1f / this.hoverThreshold;
		}
		else
		{
			this._invHoverThreshold = 1f;
		}
		this.startTime = TimeC.timeSinceLevelLoad;
		this.desiredHoverHeight = 0.0001f;
		// Captured after the level table, so LevelUp scales the per-level speeds rather than the
		// inspector ones.
		this._initialMaxLateralVelocity = this.maxLateralVelocity;
		this._initialMaxLateralVelocityHeavy = this.maxLateralVelocityHeavy;
		this.maxHoverHeightOriginal = this.maxHoverHeight;
		this.alive = true;
	}

	public override string ToString()
	{
		return base.ToString() + string.Format(" [Level: {0}, IsMegaBlade: {1}]", this.Level, this.isMegaBlade);
	}

	/// <summary>
	/// A re-enabled blade takes its height from the manager's average and restarts its activation
	/// ramp.
	/// </summary>
	private void OnEnable()
	{
		if (this.manager != null)
		{
			this.desiredHoverHeight = this.manager.GetAverageHoverHeight(this);
		}
		this._timeLastActivated = TimeC.timeSinceLevelLoad;
		this.alive = true;
	}

	/// <summary>
	/// Clearing both raw inputs keeps ProcessInput's change check consistent: a zero input after
	/// re-enable equals the cleared previous value, so _inputVector stays zero.
	/// </summary>
	private void OnDisable()
	{
		this._rawInput = Vector3.zero;
		this._previousRawInput = Vector3.zero;
		this._inputVector = Vector3.zero;
		this.alive = false;
	}

	/// <summary>
	/// FixedUpdate returns until this has found RB; the starting height is a third of the maximum,
	/// e.g. 1 for a maxHoverHeight of 3.
	/// </summary>
	private void Start()
	{
		this.RB = GameUtility.GetMachineRigidbody(this.T);
		Vector3 centerOfMass = this.RB.centerOfMass;
		Vector3 vector = this.RB.transform.InverseTransformPoint(this.thrustTransform.position);
		this._rigidBodyTransform = this.RB.transform;
		this._lastPosition = this.T.position;
		Vector3 vector2 = vector - centerOfMass;
		this._initialYDistToCOM = vector2.y;
		this.desiredHoverHeight = this.maxHoverHeight * STARTING_HOVER_HEIGHT;
	}

	private void FixedUpdate()
	{
		// Skips the first 0.1 s after Awake and any step before Start has set RB.
		if (TimeC.timeSinceLevelLoad < this.startTime + 0.1f || this.RB == null)
		{
			return;
		}
		if (this.blinkData != null)
		{
			// With t seconds since the blink was used, the multiplier is (t/2)^2 - 0.125 clamped
			// to 0..1: zero until about 0.71 s, 0.125 at t = 1, full from about 2.12 s. It weakens
			// braking, lateral damping and slope push.
			float num = this.blinkData.GetTimeSinceLastUse() / 2f;
			num = Mathf.Clamp01(num * num - 0.125f);
			this.arBlinkMult = num;
		}
		this._compositePosForce = Vector3.zero;
		this._compositeBodyForce = Vector3.zero;
		if (!this.isRemotePlayer && !this.RB.isKinematic && this._functionalEnabled)
		{
			this._activationForceMult = Mathf.Clamp((TimeC.timeSinceLevelLoad - this._timeLastActivated) * 0.75f, 0.4f, 1f);
			// Squaring makes heavy blades start their ramp at 0.16 instead of 0.4.
			if (this.isMegaBlade)
			{
				this._activationForceMult *= this._activationForceMult;
			}
			float fixedDeltaTime = TimeC.fixedDeltaTime;
			this._thrustPosition = this.thrustTransform.position;
			// Velocity, ground distance and mass ratios are computed first because every force
			// step below reads them.
			this.ProcessCurrentVelocity();
			this.ProcessDistanceToGround();
			this.ProcessMassRatio();
			this.ApplyHoverForce();
			this.ApplyHoverDamping();
			this.ApplyLateralForce(fixedDeltaTime);
			this.ApplyHillSlideForce();
			// Sideways drag only runs while forward or back input is held.
			if (this.cubeInput.Forward || this.cubeInput.Back)
			{
				this.ApplySidewaysVelocityDrag();
			}
			this.ApplyAngularVelocityDamping(fixedDeltaTime);
			// Outside the simulation state the forces are still computed and visible through
			// GetCompositeForce but not applied.
			if (WorldSwitching.GetGameState() == GameState.Simulation)
			{
				this.RB.AddForceAtPosition(this._compositePosForce, this._thrustPosition);
				this.RB.AddForce(this._compositeBodyForce);
			}
		}
	}

	/// <summary>
	/// The result is displacement per physics step, not per second, so the maxLateralVelocity
	/// limits are compared in distance per step.
	/// </summary>
	private void ProcessCurrentVelocity()
	{
		this._currentVelocity = this.T.position - this._lastPosition;
		this._currentSpeed = this._currentVelocity.magnitude;
		this._lastPosition = this.T.position;
	}

	private void ProcessDistanceToGround()
	{
		if (Physics.Raycast(this._thrustPosition, Vector3.down, out this._raycastHit, this.maxHoverHeight * 3f, this.raycastLayer))
		{
			float y = this._thrustPosition.y;
			Vector3 worldCenterOfMass = this.RB.worldCenterOfMass;
			float num = y - worldCenterOfMass.y;
			this._distToGround = Vector3.Distance(this._thrustPosition, this._raycastHit.point);
			// Adds five times the change in thrust-point height above the centre of mass: a blade
			// tilted 0.1 higher than at Start reads 0.5 farther from the ground. The result is
			// clamped to 0..3 times maxHoverHeight.
			this._distToGround = Mathf.Clamp(this._distToGround + (num - this._initialYDistToCOM) * 5f, 0f, this.maxHoverHeight * 3f);
		}
		else
		{
			// A miss reads as 60 times maxHoverHeight, beyond the 2x cutoff for lateral forces and
			// far enough to shrink the proximity-based drag.
			this._distToGround = this.maxHoverHeight * 60f;
		}
	}

	private void ProcessMassRatio()
	{
		this._massPerBlade = this.RB.mass / (float)this.numHoverBlades;
		// Machines lighter than idealMass get proportionally less force: mass 700 with idealMass
		// 1400 gives 0.5, never below 0.1.
		this._massRatio = Mathf.Clamp(this.RB.mass * this._invIdealMass, 0.1f, 1f);
		// Stays 1 while each blade carries no more than massHeavy and falls as the per-blade load
		// grows past it.
		this._massRatioToHeavyMass = Mathf.Clamp01(this.massHeavy / this._massPerBlade);
		this._maxHoverAccn = this.maxHoverForce * this._massRatio;
		this._maxLateralAccn = this.maxLateralForce * this._massRatio;
		float num = this.RB.mass / (float)this.numHoverBlades;
		// Blends light and heavy top speeds by per-blade load: with massLight 100, massHeavy 300
		// and 200 per blade the weight is 0.5, so the limit is the average of both times
		// speedModifier.
		float num2 = Mathf.InverseLerp(this.massLight, this.massHeavy, num);
		float num3 = (1f - num2) * this.maxLateralVelocity * this.speedModifier + num2 * this.maxLateralVelocityHeavy * this.speedModifier;
		this._invMaxLatVel = ((num3 <= 0f) ? 1f : (1f / num3));
	}

	private void ApplyHoverForce()
	{
		// A 0.95 lerp takes mostly the new ratio each step, leaving a small lag.
		this._hoverForceDistRatio = Mathf.Lerp(this._hoverForceDistRatio, this.GetDistanceRatio(), 0.95f);
		if (this.isMegaBlade)
		{
			this._hoverForceDistRatio = Mathf.Clamp(this._hoverForceDistRatio, 0f, 0.75f);
		}
		this._hoverForce = this.maxHoverForce * this._hoverForceDistRatio * this._massRatio * this._activationForceMult * this.diminishingReturns.diminishingReturnsValue;
		Vector3 vector = Vector3.up * this._hoverForce;
		this._compositePosForce += vector;
	}

	private void ApplyHoverDamping()
	{
		// Vertical displacement times speed per second, so the sign follows vertical motion and
		// the push below opposes it.
		float f = Vector3.Dot(this._currentVelocity, Vector3.up) * this._currentSpeed / Time.fixedDeltaTime;
		// Weight is 1 at the desired height and falls to 0 one desired height away: desired 1 and
		// distance 1.5 gives 0.5. The height clamps keep desiredHoverHeight above zero.
		float num = 1f - 1f / this.desiredHoverHeight * Mathf.Clamp(Mathf.Abs(this._distToGround - this.desiredHoverHeight), 0f, this.desiredHoverHeight);
		float num2 = Mathf.Clamp(this.hoverDamping * f * this._massRatio, -this._maxHoverAccn, this._maxHoverAccn);
		Vector3 vector = Vector3.down * num2 * num;
		this._compositePosForce += vector;
	}

	private void ApplySidewaysVelocityDrag()
	{
		if (!this.firstHoverBlade)
		{
			return;
		}
		Vector3 localVelocity = this.RB.GetLocalVelocity();
		// Full strength within 1.25 times maxHoverHeight of the ground; a zero distance yields
		// infinity, which Clamp01 turns into 1.
		float t = Mathf.Clamp01(this.maxHoverHeight * 1.25f / this._distToGround);
		Vector3 vector = localVelocity;
		vector.x *= this._velDragEffect;
		Vector3 vector2 = (vector - localVelocity) * this._massRatioToHeavyMass * t;
		this.RB.AddRelativeForce(vector2, ForceMode.VelocityChange);
	}

	private void ApplyAngularVelocityDamping(float deltaTime)
	{
		if (!this.firstHoverBlade)
		{
			return;
		}
		Vector3 angularVelocity = this.RB.angularVelocity;
		bool flag = false;
		// Yaw already turning the way the player steers is left alone; Mathf.Sign returns 1 for
		// zero, so the magnitude check stops a zero steering input from counting as a match.
		if (Mathf.Sign(angularVelocity.y) == Mathf.Sign(this.cubeInput.SidewaysInput) && Mathf.Abs(this.cubeInput.SidewaysInput) > 0f)
		{
			flag = true;
		}
		float t = Mathf.Clamp01(this.numHoverBlades / 5.5f);
		float t2 = Mathf.Clamp01(this.maxHoverHeight * 1.5f / this._distToGround);
		float num = this._angularVelDragEffect;
		// Lerps from 1.05 toward 0.9 by blade count, heavy ratio and ground proximity: with all
		// three at 1 yaw loses 10% per step, while x and z lose at most 1%. A product below about
		// 0.34 gives 0.999 or more and skips damping.
		num = Mathf.Lerp(1.05f, num, t * this._massRatioToHeavyMass * t2);
		if (num >= 0.999f)
		{
			return;
		}
		Vector3 vector = angularVelocity;
		vector.y *= num;
		vector.x *= Mathf.Max(0.99f, num);
		vector.z *= Mathf.Max(0.99f, num);
		Vector3 vector2 = vector - angularVelocity;
		if (flag)
		{
			vector2.y = 0f;
		}
		this.RB.AddTorque(vector2, ForceMode.VelocityChange);
	}

	private void ApplyLateralForce(float deltaTime)
	{
		// Inputs within ±0.1 count as none and apply damping on that axis instead of thrust;
		// positive input pushes along the negative axis.
		if (this._inputVector.x > 0.1f)
		{
			this.ApplyLateralForceVector(-this.T.right, Mathf.Abs(this._inputVector.x), true);
		}
		else if (this._inputVector.x < -0.1f)
		{
			this.ApplyLateralForceVector(this.T.right, Mathf.Abs(this._inputVector.x), true);
		}
		else if (this._inputVector.x < 0.1f && this._inputVector.x > -0.1f)
		{
			if (this._xIsSideways)
			{
				this.ApplyLateralDampingVector(this.T.right, this.lateralSidewaysDamping);
			}
			else
			{
				this.ApplyLateralDampingVector(this.T.right, this.lateralForwardsDamping);
			}
		}
		if (this._inputVector.z > 0.1f)
		{
			this.ApplyLateralForceVector(-this.T.up, Mathf.Abs(this._inputVector.z), false);
		}
		else if (this._inputVector.z < -0.1f)
		{
			this.ApplyLateralForceVector(this.T.up, Mathf.Abs(this._inputVector.z), false);
		}
		else if (this._inputVector.z < 0.1f && this._inputVector.z > -0.1f)
		{
			if (this._xIsSideways)
			{
				this.ApplyLateralDampingVector(this.T.up, this.lateralForwardsDamping);
			}
			else
			{
				this.ApplyLateralDampingVector(this.T.up, this.lateralSidewaysDamping);
			}
		}
	}

	private void ApplyLateralForceVector(Vector3 vector, float sidewaysModifer, bool movingForwards)
	{
		// The push direction is flattened to horizontal before measuring progress along it.
		Vector3 normalized = (vector - new Vector3(0f, vector.y, 0f)).normalized;
		float num = Vector3.Dot(normalized, this._currentVelocity);
		// Fraction of thrust left: 1 at rest or moving the other way, 0 at the limit, negative
		// above it. With limit 0.36, moving 0.18 gives 0.5 and 0.54 gives -0.5.
		float num2 = Mathf.Clamp(1f - num * this._invMaxLatVel, -1f, 1f);
		if (movingForwards && num > 0f && num2 > 0f)
		{
			// On the x path, total rigidbody speed per step over the limit also brakes: 0.45
			// against 0.36 gives -0.25.
			float a = this.RB.velocity.magnitude * TimeC.fixedDeltaTime;
			float num3 = this.maxLateralVelocity * this.speedModifier;
			if (a > num3)
			{
				num2 = -(a / num3 - 1f);
			}
		}
		float num4;
		if (num2 > 0f)
		{
			num4 = num2 * this.maxLateralForce * sidewaysModifer * this._massRatio * this.diminishingReturns.diminishingReturnsValue;
		}
		else
		{
			// Brake strength comes from the curve at the overspeed ratio, reduced by the blink
			// multiplier and divided by speedModifier clamped to 0.5..2.
			num4 = InterpollationCurves.GetCurve(-num2 * this.brakeScalar, 1f, this.brakeCurve) * this._brakeMultiplier * this.brakeDiminishingReturns.diminishingReturnsValue * this.arBlinkMult;
			num4 /= Mathf.Clamp(this.speedModifier, 0.5f, 2f);
		}
		Vector3 vector2 = vector * num4;
		// Lateral forces apply only within twice maxHoverHeight; thrust acts at the thrust point,
		// while braking goes to the body accumulator, which AddForce applies at the centre of mass
		// without torque.
		if (this._distToGround <= this.maxHoverHeight * 2f)
		{
			if (num2 > 0f)
			{
				this._compositePosForce += vector2;
			}
			else
			{
				this._compositeBodyForce -= vector2;
			}
		}
	}

	private void ApplyLateralDampingVector(Vector3 dampingVector, float dampingMult)
	{
		Vector3 normalized = (dampingVector - new Vector3(0f, dampingVector.y, 0f)).normalized;
		// Same motion measure as ApplyHoverDamping along one flattened axis, clamped to
		// ±_maxLateralAccn so damping never exceeds the lateral force budget.
		float num = Vector3.Dot(this._currentVelocity, normalized) * this._currentSpeed / TimeC.fixedDeltaTime;
		float num2 = Mathf.Clamp(dampingMult * num * this._massRatio, -this._maxLateralAccn, this._maxLateralAccn);
		Vector3 vector = -dampingVector * num2 * this.arBlinkMult;
		this._compositePosForce += vector;
	}

	private void ApplyHillSlideForce()
	{
		// Only the horizontal part of the ground normal is kept, so flat ground gives no push and
		// a slope pushes downhill.
		Vector3 normal = this._raycastHit.normal;
		normal.y = 0f;
		Vector3 vector = normal * this.hillSlideForce * this._massRatio * this._activationForceMult * this.brakeDiminishingReturns.diminishingReturnsValue * this.arBlinkMult;
		this._compositePosForce += vector;
	}

	private float GetDistanceRatio()
	{
		// Lift fraction across the band desired ± hoverThreshold: with desired 1 and threshold
		// 0.2, distance 0.8 gives 1, 1.0 gives 0.5, 1.2 gives 0.
		if (this._distToGround < this.desiredHoverHeight - this.hoverThreshold)
		{
			return 1f;
		}
		if (this._distToGround > this.desiredHoverHeight + this.hoverThreshold)
		{
			return 0f;
		}
		return this._invHoverThreshold * 0.5f * (this.desiredHoverHeight + this.hoverThreshold - this._distToGround);
	}

	/// <summary>
	/// Runs at frame rate; physics steps use whatever _inputVector the last frame left.
	/// </summary>
	private void Update()
	{
		this.ProcessInput();
		this.ProcessDesiredHoverHeight(TimeC.deltaTime);
	}

	private void ProcessInput()
	{
		this._rawInput = this.ConvertCubeInputToVector3(this.cubeInput);
		// Remapping only happens when the raw input changes, so a new facingDirection or
		// xInputFlipped takes effect on the next input change.
		if (this._previousRawInput == this._rawInput)
		{
			return;
		}
		this._previousRawInput = this._rawInput;
		this._inputVector = this._rawInput;
		// Up and Down faces keep the raw input. For Front, reflecting on forward negates z: raw
		// (1,0,1) becomes (1,0,-1).
		switch (this.facingDirection)
		{
			case CubeFace.Front:
				this._inputVector = Vector3.Reflect(this._inputVector, Vector3.forward);
				if (this.xInputFlipped)
				{
					this._inputVector = Vector3.Reflect(this._inputVector, Vector3.right);
				}
				break;
			case CubeFace.Back:
				this._inputVector = this.RotateVector(this._inputVector, 180f, Vector3.up);
				this._inputVector = Vector3.Reflect(this._inputVector, Vector3.forward);
				if (this.xInputFlipped)
				{
					this._inputVector = Vector3.Reflect(this._inputVector, Vector3.right);
				}
				break;
			case CubeFace.Left:
				this._inputVector = this.RotateVector(this._inputVector, -90f, Vector3.up);
				this._inputVector = Vector3.Reflect(this._inputVector, Vector3.right);
				if (this.xInputFlipped)
				{
					this._inputVector = Vector3.Reflect(this._inputVector, Vector3.forward);
				}
				break;
			case CubeFace.Right:
				this._inputVector = this.RotateVector(this._inputVector, 90f, Vector3.up);
				this._inputVector = Vector3.Reflect(this._inputVector, Vector3.right);
				if (this.xInputFlipped)
				{
					this._inputVector = Vector3.Reflect(this._inputVector, Vector3.forward);
				}
				break;
		}
	}

	private void ProcessDesiredHoverHeight(float deltaTime)
	{
		// Vertical input moves the target at heightChangeSpeed per second; heavy blades cannot go
		// below 0.25.
		this.desiredHoverHeight += this._inputVector.y * this.heightChangeSpeed * deltaTime;
		if (!this.isMegaBlade)
		{
			this.desiredHoverHeight = Mathf.Clamp(this.desiredHoverHeight, 0.001f, this.maxHoverHeight);
		}
		else
		{
			this.desiredHoverHeight = Mathf.Clamp(this.desiredHoverHeight, 0.25f, this.maxHoverHeight);
		}
	}

	private Vector3 RotateVector(Vector3 vector, float angle, Vector3 axis)
	{
		Quaternion quaternion = Quaternion.AngleAxis(angle, axis);
		return quaternion * vector;
	}

	/// <summary>
	/// Each axis becomes -1, 0 or 1 from the flags, with x scaled by sideThrustRatio; Right wins
	/// over Left, Up over Down and Forward over Back.
	/// </summary>
	private Vector3 ConvertCubeInputToVector3(CubeInput cInput)
	{
		Vector3 zero = Vector3.zero;
		if (cInput.Right)
		{
			zero.x = 1f * this.sideThrustRatio;
		}
		else if (cInput.Left)
		{
			zero.x = -1f * this.sideThrustRatio;
		}
		else
		{
			zero.x = 0f;
		}
		if (cInput.Up)
		{
			zero.y = 1f;
		}
		else if (cInput.Down)
		{
			zero.y = -1f;
		}
		else
		{
			zero.y = 0f;
		}
		if (cInput.Forward)
		{
			zero.z = 1f;
		}
		else if (cInput.Back)
		{
			zero.z = -1f;
		}
		else
		{
			zero.z = 0f;
		}
		return zero;
	}
}
