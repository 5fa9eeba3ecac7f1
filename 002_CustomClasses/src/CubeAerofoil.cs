using Framework.Tick;
using Simulation;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// A cube that turns directional input into flap rotation and, for the local player's machine,
/// pushes lift, banking, flap, lateral and drag forces onto the parent rigidbody. Tick animates the
/// flap, while OnPhysicsTick, called from outside this class, applies forces and depends on Start
/// having set RB and the ownership flag.
/// </summary>
internal sealed class CubeAerofoil : MonoBehaviour, IPausableFunctionalCube, IOverclockable, IOverclockableForRemotePlayer, ITickable
{
	[Inject(true)]
	internal PlayerAerofoilController aerofoilController
	{
		private get;
		set;
	}

	[Inject(true)]
	internal CeilingHeightManager ceilingHeightManager
	{
		private get;
		set;
	}

	[Inject(true)]
	internal PlayerTeamsContainer playerTeamsContainer
	{
		private get;
		set;
	}

	[Inject(true)]
	internal MachineRootContainer machineRootContainer
	{
		private get;
		set;
	}

	[Inject(true)]
	internal ARBlinkData blinkData
	{
		private get;
		set;
	}

	[SerializeField]
	internal float horizontalCarryingMassScale = 3f;

	[SerializeField]
	private float dragMinVelocity = 16f;

	[SerializeField]
	private float dragMaxVelocity = 20f;

	[SerializeField]
	internal float numAerofoilsForMaxAngularDrag = 5f;

	[SerializeField]
	internal float massWithFullLift = 100f;

	[SerializeField]
	internal float massWithNoLift = 1000f;

	/// <summary>
	/// Set by LevelUp and passed to the ceiling manager, which may scale forces according to
	/// height.
	/// </summary>
	private float _maxCeilingMultiplier = 1f;

	private bool _functionalsEnabled = true;

	/// <summary>
	/// Target speed modifier; _speedModifierValueLerped eases toward it in OnPhysicsTick, but
	/// SetModifierValues raises the lerped value at once, so increases apply immediately and only
	/// decreases are smoothed.
	/// </summary>
	private float _speedModifierValue = 1f;

	private float _speedModifierValueLerped = 1f;

	private float _maxCeilingModifierValue = 1f;

	private const float ANGLE_SCALER = 1f;

	private const float MAX_ANGLE = 40f;

	/// <summary>
	/// Lower bound on the divisor in CalculateForwardToSidewaysRatio, so velocity with no component
	/// along T.up never divides by zero.
	/// </summary>
	private const float NO_NaN = 0.0001f;

	private const float SPEED_DOWN_BOOST = 1.4f;

	private float _flapSpeedMult = 1f;

	private bool _isOwnedByPlayer;

	private bool _isInitialized;

	public Transform T;

	public Transform flap;

	[SerializeField]
	private float flapForceScalar;

	[SerializeField]
	private float lateralForceScalar;

	[SerializeField]
	private float liftAccel;

	[SerializeField]
	private float maxLiftVelocity;

	[SerializeField]
	internal float optimumVelocity;

	[SerializeField]
	private float bankingForce;

	[SerializeField]
	internal float angularDragMax;

	[SerializeField]
	internal float maxCarryingMass;

	[SerializeField]
	private float flapSpeed;

	[SerializeField]
	private float XToYRatio;

	[SerializeField]
	internal AnimationCurve liftRatio;

	[SerializeField]
	internal DiminishingReturnsScalar verticalDiminishingReturns;

	[SerializeField]
	internal DiminishingReturnsScalar horizontalDiminishingReturns;

	internal CubeFace facingDirection
	{
		private get;
		set;
	}

	internal CubeInput cubeInput
	{
		private get;
		set;
	}

	internal bool input
	{
		private get;
		set;
	}

	internal int yInputDir
	{
		private get;
		set;
	}

	internal int xInputDir
	{
		private get;
		set;
	}

	internal bool isWing
	{
		get;
		private set;
	}

	internal bool isDroneRudder
	{
		get;
		private set;
	}

	internal bool machineIsWheeled
	{
		get;
		private set;
	}

	internal float COMRatio
	{
		get;
		set;
	}

	internal float invCOMRatio
	{
		get;
		set;
	}

	private float _inputDir;

	private Vector3 _inputVector;

	private float _flapMag;

	private float _lastRotateAmount;

	private Transform _cacheRBT;

	private float _forwardFactor;

	private float _forwardToSidwaysRatio;

	private float _defaultAngularDrag;

	private float _liftToMassRatio;

	internal Rigidbody RB
	{
		get;
		set;
	}

	/// <summary>
	/// Drag thresholds as they stand at the end of Start; LevelUp scales from these, so repeated
	/// level-ups do not compound.
	/// </summary>
	private float _initialDragMinVelocity;

	private float _initialDragMaxVelocity;

	private int _machineId;

	private Vector3 _originalCOM;

	/// <summary>
	/// Position of T in the rigidbody's local space, captured once in Start.
	/// </summary>
	private Vector3 _RbtSpacePosition;

	private bool _isSimulationState;

	private float _wingDiminishingReturns;

	private float _wingTotalDiminishingReturns;

	internal void SetModifierValues(float speedModifierValue, float maxCeilingModifier)
	{
		_speedModifierValue = speedModifierValue;
		_maxCeilingModifierValue = maxCeilingModifier;
		if (_speedModifierValueLerped < _speedModifierValue)
		{
			_speedModifierValueLerped = _speedModifierValue;
		}
	}

	internal void SetDiminishingReturns(float fromWings, float fromAllWings)
	{
		_wingDiminishingReturns = fromWings;
		_wingTotalDiminishingReturns = fromAllWings;
	}

	public void SetFunctionalsEnabled(bool enabled)
	{
		_functionalsEnabled = enabled;
	}

	private bool _isRobotGrounded;

	internal void SetRobotGrounded(bool isRobotGrounded)
	{
		_isRobotGrounded = isRobotGrounded;
	}

	/// <summary>
	/// Example: aerofoilTopSpeed 1.2 gives a flap multiplier of 1.176; 2.0 gives 1.96, clamped to
	/// 1.5; 0.5 gives 0.49, raised to 0.98.
	/// </summary>
	public void LevelUp(OverclockerLevelData levelData)
	{
		_maxCeilingMultiplier = levelData.aerofoilMaxCeiling;
		dragMinVelocity = _initialDragMinVelocity * levelData.aerofoilTopSpeed;
		dragMaxVelocity = _initialDragMaxVelocity * levelData.aerofoilTopSpeed;
		_flapSpeedMult = Mathf.Clamp(levelData.aerofoilTopSpeed * 0.98f, 0.98f, 1.5f);
	}

	private void Awake()
	{
		cubeInput = gameObject.AddComponent<CubeInput>();
		// Applied once. UpdateFlaps multiplies by deltaTime and Rotate takes degrees, so a
		// serialized 2 becomes 120 degrees per second at time scale 1.
		flapSpeed *= 60f;
	}

	private void Start()
	{
		// The game state is read only once, so a later state change does not turn force
		// application on or off.
		_isSimulationState = WorldSwitching.GetGameState() == GameState.Simulation;
		if (transform.parent != null)
		{
			RB = transform.parent.rigidbody;
			_cacheRBT = RB.transform;
			_originalCOM = RB.centerOfMass;
			_RbtSpacePosition = _cacheRBT.InverseTransformPoint(T.position);
		}
		// A wing has T.forward not perpendicular to the body's forward (|dot| > 0.1) and T.up
		// tilted more than about 26 degrees from the body's up (|dot| < 0.9).
		isWing = Mathf.Abs(Vector3.Dot(_cacheRBT.forward, T.forward)) > 0.1f && Mathf.Abs(Vector3.Dot(_cacheRBT.up, T.up)) < 0.9f;
		float num = Vector3.Dot(_cacheRBT.right, T.right);
		// A rudder is a non-wing whose up axis is tilted and whose right axis lies nearly parallel
		// to the body's right, in either direction.
		isDroneRudder = !isWing && Mathf.Abs(Vector3.Dot(_cacheRBT.up, T.up)) < 0.9f && (num < -0.9f || num > 0.9f);
		GameObject machineBoard = GameUtility.GetMachineBoard(transform);
		_isOwnedByPlayer = playerTeamsContainer.IsMe(machineRootContainer.GetPlayerFromRoot(TargetType.Player, machineBoard), TargetType.Player);
		_machineId = machineRootContainer.GetMachineIdFromRoot(TargetType.Player, machineBoard);
		if (_isOwnedByPlayer)
		{
			// Four or more wheels count as wheeled. This is only computed for the local player's
			// machine and otherwise stays false.
			machineIsWheeled = machineBoard.GetComponentsInChildren<CubeWheel>().Length > 3;
			aerofoilController.AddAerofoil(this, _machineId);
		}
		// Example: thresholds of 16 and 20 become 14.72 and 18.5 for a rudder on a non-wheeled
		// machine.
		if (isDroneRudder && !machineIsWheeled)
		{
			dragMinVelocity *= 0.92f;
			dragMaxVelocity *= 0.925f;
		}
		// Keeps the drag span (max minus min) non-negative for the curve in ApplyDragForce.
		dragMaxVelocity = Mathf.Max(dragMaxVelocity, dragMinVelocity);
		_isInitialized = true;
		_initialDragMinVelocity = dragMinVelocity;
		_initialDragMaxVelocity = dragMaxVelocity;
	}

	/// <summary>
	/// Right takes priority over Left, Up over Down and Forward over Back. A yInputDir of 1 inverts
	/// the vertical axis.
	/// </summary>
	private Vector3 ConvertCubeInputToVector3(CubeInput cInput)
	{
		Vector3 result = default(Vector3);
		if (cInput.Right)
		{
			result.x = 1f;
		}
		else if (cInput.Left)
		{
			result.x = -1f;
		}
		else
		{
			result.x = 0f;
		}
		if (cInput.Up)
		{
			result.y = 1f;
		}
		else if (cInput.Down)
		{
			result.y = -1f;
		}
		else
		{
			result.y = 0f;
		}
		if (yInputDir == 1)
		{
			result.y = 0f - result.y;
		}
		if (cInput.Forward)
		{
			result.z = 1f;
		}
		else if (cInput.Back)
		{
			result.z = -1f;
		}
		else
		{
			result.z = 0f;
		}
		return result;
	}

	/// <summary>
	/// Horizontal distance between the current center of mass and this cube's stored position, with
	/// height ignored on both sides.
	/// </summary>
	public float FlatDistanceToCOM()
	{
		Vector3 centerOfMass = RB.centerOfMass;
		centerOfMass.y = 0f;
		Vector3 rbtSpacePosition = _RbtSpacePosition;
		rbtSpacePosition.y = 0f;
		return Vector3.Distance(centerOfMass, rbtSpacePosition);
	}

	/// <summary>
	/// Only Right, Left, Up and Down facings set _inputDir. Any other facing keeps the previous
	/// value. Example on a Right facing with XToYRatio 0.3: Up alone gives 0.7; Right alone with
	/// _wingDiminishingReturns 0.5 gives 0.3 * clamp(0.55, 0.9, 1) = 0.27.
	/// </summary>
	private void UpdateInput()
	{
		if (cubeInput != null)
		{
			_inputVector = ConvertCubeInputToVector3(cubeInput);
		}
		switch (facingDirection)
		{
		case CubeFace.Right:
			_inputDir = _inputVector.y * (1f - XToYRatio) + _inputVector.x * XToYRatio * Mathf.Clamp(_wingDiminishingReturns * 1.1f, 0.9f, 1f);
			break;
		case CubeFace.Left:
			_inputDir = (0f - _inputVector.y) * (1f - XToYRatio) + _inputVector.x * XToYRatio * Mathf.Clamp(_wingDiminishingReturns * 1.1f, 0.9f, 1f);
			break;
		case CubeFace.Up:
			_inputDir = xInputDir * _inputVector.x * (1f - XToYRatio);
			break;
		case CubeFace.Down:
			_inputDir = -xInputDir * _inputVector.x * (1f - XToYRatio);
			break;
		}
	}

	/// <summary>
	/// With no input, the flap swings back toward zero without passing it. With input, it moves in
	/// the input's sign within ±40 degrees.
	/// </summary>
	private void UpdateFlaps()
	{
		if (_inputDir == 0f)
		{
			if (_lastRotateAmount > 0f)
			{
				_flapMag = Mathf.Clamp(_lastRotateAmount - flapSpeed * TimeC.deltaTime * Time.timeScale, 0f, 80f);
			}
			if (_lastRotateAmount < 0f)
			{
				_flapMag = Mathf.Clamp(_lastRotateAmount + flapSpeed * TimeC.deltaTime * Time.timeScale, -80f, 0f);
			}
		}
		else
		{
			float num = Mathf.Sign(_inputDir) * flapSpeed * _flapSpeedMult;
			_flapMag = Mathf.Clamp(_flapMag + num * TimeC.deltaTime * Time.timeScale, -MAX_ANGLE, MAX_ANGLE);
		}
		// Undoing the previous angle before applying the new one keeps the flap's total rotation
		// equal to _flapMag instead of accumulating.
		flap.transform.Rotate(-Vector3.right, 0f - _lastRotateAmount);
		flap.transform.Rotate(-Vector3.right, _flapMag);
		_lastRotateAmount = _flapMag;
	}

	/// <summary>
	/// A zero deltaSec skips all work. A grounded non-wing, or disabled functionals, drives the
	/// flap back to neutral.
	/// </summary>
	public void Tick(float deltaSec)
	{
		if (!(deltaSec == 0f))
		{
			if (_functionalsEnabled)
			{
				if (_isRobotGrounded && !isWing)
				{
					_inputDir = 0f;
				}
				else
				{
					UpdateInput();
				}
			}
			else
			{
				_inputDir = 0f;
			}
			UpdateFlaps();
		}
	}

	/// <summary>
	/// Speed along T.forward divided by optimumVelocity, limited to 0..1. Example: optimum 20,
	/// speed 30 at 60 degrees to forward gives 15 / 20 = 0.75.
	/// </summary>
	private void CalculateForwardFactor()
	{
		float num = RB.velocity.magnitude * Mathf.Clamp01(Mathf.Abs(Vector3.Dot(T.forward, RB.velocity.normalized)));
		_forwardFactor = 1f / optimumVelocity * Mathf.Abs(Mathf.Clamp(num, 0f, optimumVelocity));
	}

	/// <summary>
	/// Ratio of velocity alignment with T.forward to alignment with T.up, clamped to 1, so sideslip
	/// across the surface reduces lift.
	/// </summary>
	private void CalculateForwardToSidewaysRatio()
	{
		_forwardToSidwaysRatio = Mathf.Clamp01(Mathf.Abs(Vector3.Dot(T.forward, RB.velocity.normalized)) / Mathf.Clamp(Mathf.Abs(Vector3.Dot(T.up, RB.velocity.normalized)), NO_NaN, 1f));
	}

	private void ApplyLiftForce()
	{
		float num = RB.velocity.magnitude * Mathf.Clamp(Vector3.Dot(Vector3.up, RB.velocity.normalized), -1f, 1f);
		// Falls linearly from 1 at zero climb rate to 0 at maxLiftVelocity. Descending counts as
		// zero climb, so it gives 1.
		float num2 = 1f - 1f / maxLiftVelocity * Mathf.Clamp(num, 0f, maxLiftVelocity);
		float num3 = Mathf.Clamp01(Mathf.Abs(Vector3.Dot(Vector3.up, _cacheRBT.up)) * 1f);
		float num4 = RB.mass * liftAccel * num2 * _forwardFactor * _forwardToSidwaysRatio * COMRatio * num3 * _liftToMassRatio;
		Vector3 val = Vector3.up * num4;
		// Only lift includes _maxCeilingModifierValue in the ceiling multiplier; the other forces
		// pass _maxCeilingMultiplier alone.
		val = ceilingHeightManager.ApplyMaxCeilingToForce(val, T.position.y, _maxCeilingMultiplier * _maxCeilingModifierValue);
		if (val.magnitude > 0f)
		{
			RB.AddForce(val);
		}
	}

	private void ApplyBanking()
	{
		// Zero when the body is level and zero when its nose points straight up or down, so
		// banking acts only for a body that is both rolled and not vertical.
		float num = Mathf.Clamp01((1f - Mathf.Abs(Vector3.Dot(_cacheRBT.up, Vector3.up))) * (1f - Mathf.Abs(Vector3.Dot(_cacheRBT.forward, Vector3.up))));
		// Horizontal direction perpendicular to the body's forward. Its sign comes from which side
		// of the body's right axis tilts upward, flipped by yInputDir.
		Vector3 val = Vector3.Cross(Vector3.up, _cacheRBT.forward) * Mathf.Sign(Vector3.Dot(_cacheRBT.right, Vector3.up) * -yInputDir);
		float num2 = RB.mass * _liftToMassRatio * _forwardFactor * _forwardToSidwaysRatio * COMRatio * bankingForce * num;
		Vector3 val2 = val * num2;
		if (val2.magnitude > 0f)
		{
			RB.AddForceAtPosition(val2, T.position);
		}
	}

	private void ApplyFlapForce()
	{
		if (!isWing && _isRobotGrounded)
		{
			return;
		}
		// Signed forward speed, so moving backward reverses the flap force.
		float num = RB.velocity.magnitude * Vector3.Dot(T.forward, RB.velocity.normalized);
		float num2 = 1f / optimumVelocity * Mathf.Clamp(num, 0f - optimumVelocity, optimumVelocity);
		Vector3 val = T.right * _inputDir * num2 * flapForceScalar * COMRatio * _liftToMassRatio * RB.mass;
		val = ceilingHeightManager.ApplyMaxCeilingToForce(val, T.position.y, _maxCeilingMultiplier);
		if (val.magnitude > 0f)
		{
			RB.AddForceAtPosition(val, T.position);
		}
	}

	private void ApplyLateralForce()
	{
		// Sideways velocity across the surface. The force opposes it and is weighted by
		// invCOMRatio rather than COMRatio.
		float num = Vector3.Dot(T.right, RB.velocity);
		float num2 = RB.mass * _liftToMassRatio * invCOMRatio * num * _forwardFactor * _forwardToSidwaysRatio * lateralForceScalar;
		Vector3 val = -T.right * num2;
		val = ceilingHeightManager.ApplyMaxCeilingToForce(val, T.position.y, _maxCeilingMultiplier);
		if (val.magnitude > 0f)
		{
			RB.AddForceAtPosition(val, T.position);
		}
	}

	private void ApplyDragForce()
	{
		Vector3 velocity = RB.velocity;
		float magnitude = velocity.magnitude;
		float num = dragMinVelocity * _speedModifierValueLerped * _wingTotalDiminishingReturns;
		float num2 = dragMaxVelocity * _speedModifierValueLerped * _wingTotalDiminishingReturns;
		// Downward speed, capped at 1 and scaled by 1.4, is subtracted from the speed before the
		// thresholds are checked.
		float num3 = Mathf.Clamp(Vector3.Dot(velocity, Vector3.down), 0f, 1f) * SPEED_DOWN_BOOST;
		float num4 = magnitude - num3;
		float num5 = num2 - num;
		// There is no drag below the lower threshold and the full curve value at the upper one.
		// Example: thresholds 16 and 20 with speed 18 pass 2 of a 4 span to the curve.
		float curve = InterpollationCurves.GetCurve(Mathf.Clamp(num4 - num, 0f, num5), num5, InterpollationCurve.Square);
		// With curve 1 and COMRatio 1, this is mass * speed / fixedDeltaTime, the force that would
		// cancel the whole velocity in one fixed step.
		float num6 = RB.mass * COMRatio * (magnitude * (1f / TimeC.fixedDeltaTime)) * curve;
		if (blinkData != null)
		{
			float num7 = blinkData.GetTimeSinceLastUse() / 2f;
			if (machineIsWheeled)
			{
				num7 *= 0.5f;
			}
			// Example: 1 s after use gives 0.5² − 0.1 = 0.15. Full drag returns after about 2.1 s,
			// or about 4.2 s on wheeled machines, and there is no drag just after use.
			num7 = Mathf.Clamp01(num7 * num7 - 0.1f);
			num6 *= num7;
		}
		RB.AddForce(-1f * velocity.normalized * num6);
	}

	internal void OnPhysicsTick(float deltaSec)
	{
		if (RB != null && _isOwnedByPlayer && _functionalsEnabled)
		{
			_speedModifierValueLerped = Mathf.Lerp(_speedModifierValueLerped, _speedModifierValue, 2.5f * deltaSec);
			if (isWing)
			{
				// Carrying mass, capped at the body's mass, as a fraction in 0..1. Example: mass
				// 500 and carrying mass 300 give 0.6. Wings use the vertical pool and other
				// surfaces the horizontal one.
				_liftToMassRatio = 1f / RB.mass * Mathf.Clamp(aerofoilController.verticalCarryingMass, 0f, RB.mass);
			}
			else
			{
				_liftToMassRatio = 1f / RB.mass * Mathf.Clamp(aerofoilController.horizontalCarryingMass, 0f, RB.mass);
			}
			// Both factors must be computed before any Apply call, since every force reads them.
			CalculateForwardFactor();
			CalculateForwardToSidewaysRatio();
			if (_isSimulationState)
			{
				if (isWing)
				{
					ApplyLiftForce();
					ApplyBanking();
				}
				ApplyFlapForce();
				ApplyLateralForce();
				ApplyDragForce();
			}
		}
	}

	private void OnEnable()
	{
		// The _isInitialized check leaves the first registration to Start and re-registers only on
		// later enables.
		if (_isOwnedByPlayer && _isInitialized)
		{
			aerofoilController.AddAerofoil(this, _machineId);
		}
		TickBehaviour.Instance.Add(this);
	}

	private void OnDisable()
	{
		if (_isOwnedByPlayer && _isInitialized)
		{
			aerofoilController.RemoveAerofoil(this, _machineId);
		}
		TickBehaviour.Instance.Remove(this);
	}
}
