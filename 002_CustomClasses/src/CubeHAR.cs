/*
 * Drives a machine part that either lifts and rolls its parent rigidbody with an impulse or, when
 * ARBlinkDataContainer.IsLogicActive is set, dashes it along the main camera's forward direction.
 * Start finds the parent rigidbody, the owning player and whether wings, legs or hover blades are
 * present, then registers with harManager through OnEnable. Each frame Update sends the local
 * player's part through key-hold timing in ProcessLocalPlayer, while other players' parts only
 * replay effects in ProcessRemotePlayer. In blink mode ApplyForces only stores a velocity change,
 * which ProcessLocalPlayer then applies over later frames.
 */
using UnityEngine;

internal sealed class CubeHAR : MonoBehaviour
{
	private const float REMOTE_REPEAT_TIME = 2f;

	private const float REMOTE_MIN_VELOCITY = 0.01f;

	private const float BACKWARDS_FACTOR = 0.5f;

	private const float MAX_CHARGE_TIME = 2f;

	private const float EXTRA_FORCE_MULTIPLIER = 1f;

	public bool isActive;

	public ParticleSystem[] loopSFX;

	public GameObject fireSFX;

	public int level;

	public float maxMass;

	public float accel;

	public float torqueNoWings;

	public float torqueWithWings;

	public string activeSound;

	public string loopSound;

	public string fireSound;

	public string chargeSound;

	private bool _hasWingsOrLegsOrHoverBlades;

	/// <summary>
	/// Pressed state seen on the previous frame, so a press and a release are each handled once
	/// rather than on every frame the key is held.
	/// </summary>
	private bool _lastInput;

	private float _chargeStartTime;

	private bool _isOwnedByPlayer;

	private bool _initialized;

	public float timeLastUsed;

	private bool fired;

	/// <summary>
	/// Frames left in which the stored blink velocity change is still applied; ApplyForces sets it
	/// to 10.
	/// </summary>
	private int applyBlinkForceTicks;

	private bool finishedForce;

	private Vector3 _blinkAccel;

	private bool _isMyTeam;

	private int _myTeam;

	private Vector3 blinkDirection = Vector3.zero;

	[Svelto.IoC.Inject(true)]
	internal HARManager harManager
	{
		private get;
		set;
	}

	[Svelto.IoC.Inject(true)]
	internal ARBlinkData blinkData
	{
		private get;
		set;
	}

	[Svelto.IoC.Inject(true)]
	internal CeilingHeightManager ceilingHeightManager
	{
		private get;
		set;
	}

	[Svelto.IoC.Inject(true)]
	internal MachineRootContainer machineRootContainer
	{
		private get;
		set;
	}

	[Svelto.IoC.Inject(true)]
	internal PlayerTeamsContainer playerTeamsContainer
	{
		private get;
		set;
	}

	[Svelto.IoC.Inject(true)]
	internal GameObjectPool gameObjectPool { get; set; }

	[Svelto.IoC.Inject(true)]
	public ICursorMode cursorMode
	{
		private get;
		set;
	}

	[Svelto.IoC.Inject(true)]
	public InputController inputController
	{
		private get;
		set;
	}

	public Rigidbody RB { get; set; }

	public Transform cacheRBT { get; set; }

	internal CubeInput cubeInput
	{
		private get;
		set;
	}

	public bool applyForces { get; set; }

	private bool IsBlinkKeyPressed
	{
		get
		{
			// Counts as pressed only while the cursor is pointer-locked and input is enabled, so
			// the blink key is ignored when the cursor is free.
			return InputRemapper.Instance.GetButton(InputActions.AR_BLINK) && cursorMode.currentMode == CursorModes.PointerLock && inputController.Enabled;
		}
	}

	private void Awake()
	{
		cubeInput = base.gameObject.AddComponent<CubeInput>();
	}

	private void Start()
	{
		if (base.transform.parent != null)
		{
			RB = base.transform.parent.rigidbody;
			cacheRBT = RB.transform;
		}
		// Any aerofoil, leg or hover blade under the parent makes ApplyForces use torqueWithWings
		// instead of torqueNoWings.
		CubeAerofoil componentInChildren = base.transform.parent.GetComponentInChildren<CubeAerofoil>();
		if (componentInChildren != null)
		{
			_hasWingsOrLegsOrHoverBlades = true;
		}
		Simulation.CubeLeg componentInChildren2 = base.transform.parent.GetComponentInChildren<Simulation.CubeLeg>();
		if (componentInChildren2 != null)
		{
			_hasWingsOrLegsOrHoverBlades = true;
		}
		CubeHoverBlade componentInChildren3 = base.transform.parent.GetComponentInChildren<CubeHoverBlade>();
		if (componentInChildren3 != null)
		{
			_hasWingsOrLegsOrHoverBlades = true;
		}
		GameObject machineBoard = GameUtility.GetMachineBoard(base.transform);
		int playerFromRoot = machineRootContainer.GetPlayerFromRoot(TargetType.Player, machineBoard);
		_isOwnedByPlayer = playerTeamsContainer.IsMe(playerFromRoot, TargetType.Player);
		_myTeam = playerTeamsContainer.GetPlayerTeam(TargetType.Player, playerFromRoot);
		_isMyTeam = playerTeamsContainer.IsOnMyTeam(TargetType.Player, playerFromRoot);
		_initialized = true;
		// The first OnEnable runs before Start, while _initialized is still false, so it is called
		// again here to register with harManager once ownership is known.
		OnEnable();
		PlayLoopSFX();
		if (ARBlinkDataContainer.IsLogicActive)
		{
			// Blink mode spawns an effect on every frame of the half-second burst, so more pooled
			// copies are made than the single one used otherwise.
			gameObjectPool.Preallocate(fireSFX, 10, AddSFXComponents);
			Activate();
		}
		else
		{
			gameObjectPool.Preallocate(fireSFX, 1, AddSFXComponents);
		}
	}

	private void AddSFXComponents(GameObject go)
	{
		// Each pooled copy is kept out of team colouring, returns itself to the pool through
		// AutoRecycleBehaviour, and starts inactive until Use hands it out.
		ParticleSystem[] componentsInChildren = go.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in componentsInChildren)
		{
			CustomTags.Instance.Register(particleSystem.gameObject, CustomTagEnum.DontTeamColor);
		}
		AutoRecycleBehaviour autoRecycleBehaviour = go.AddComponent<AutoRecycleBehaviour>();
		autoRecycleBehaviour.SetPool(gameObjectPool);
		go.SetActive(false);
	}

	/// <summary>
	/// With the default false this stops every loop effect; null slots in loopSFX are skipped.
	/// </summary>
	private void PlayLoopSFX(bool startSFX = false)
	{
		ParticleSystem[] array = loopSFX;
		foreach (ParticleSystem particleSystem in array)
		{
			if (particleSystem != null)
			{
				if (startSFX)
				{
					particleSystem.Play();
				}
				else
				{
					particleSystem.Stop();
				}
			}
		}
	}

	public void Activate()
	{
		PlayLoopSFX(true);
		isActive = true;
		// Restarts the charge timer and clears the edge flag, so a key already held counts as a
		// new press.
		_chargeStartTime = TimeC.time;
		_lastInput = false;
		if (!ARBlinkDataContainer.IsLogicActive)
		{
			return;
		}
		GameObject gameObject = gameObjectPool.Use(fireSFX, null, AddSFXComponents);
		gameObject.SetActive(true);
		gameObject.transform.position = base.transform.position;
		gameObject.transform.parent = base.transform;
		ParticleSystem componentInChildren = gameObject.GetComponentInChildren<ParticleSystem>();
		// Rewinds the effect to time zero, including its children, so a reused pooled copy starts
		// from the beginning.
		componentInChildren.Simulate(0f, true);
		componentInChildren.Play(true);
	}

	public void Deactivate()
	{
		PlayLoopSFX();
		isActive = false;
		Fabric.EventManager.Instance.PostEvent(chargeSound, Fabric.EventAction.StopSound, null, base.gameObject);
		if (ARBlinkDataContainer.IsLogicActive)
		{
			Fabric.EventManager.Instance.PostEvent(fireSound, Fabric.EventAction.PlaySound, null, base.gameObject, new Fabric.InitialiseParameters
			{
				_volume = new Fabric.InitialiseParameter<float>
				{
					Value = 1000f
				}
			});
		}
	}

	public void ApplyForces(bool useTime)
	{
		if (ARBlinkDataContainer.IsLogicActive)
		{
			// With useTime false the timing check is skipped. Otherwise the dash fires only if no
			// more than chargeTime has passed since the charge started.
			if (!useTime || !(TimeC.time - _chargeStartTime > ARBlinkDataContainer.Data.chargeTime))
			{
				fired = true;
				blinkDirection = Camera.main.transform.forward.normalized;
				_blinkAccel = blinkDirection;
				_blinkAccel.Normalize();
				_blinkAccel *= EXTRA_FORCE_MULTIPLIER * ARBlinkDataContainer.Data.forceMultiplier;
				applyForces = true;
				// The dash is not applied here: ProcessLocalPlayer adds _blinkAccel as a velocity
				// change on each of the next 10 frames within half a second of timeLastUsed.
				applyBlinkForceTicks = 10;
			}
		}
		else if (!useTime || !(TimeC.time - _chargeStartTime > MAX_CHARGE_TIME))
		{
			// Charge multiplier from 1 to 2, e.g. a 1 s charge gives 1 + 0.5 × 1 = 1.5, and
			// anything of 2 s or more gives 2.
			float num = 1f + 0.5f * Mathf.Clamp(TimeC.time - _chargeStartTime, 0f, MAX_CHARGE_TIME) * EXTRA_FORCE_MULTIPLIER;
			// Lift points upward and somewhat backwards; the impulse size is mass clamped to
			// maxMass times accel, so heavier machines gain no extra push beyond maxMass.
			Vector3 vector = Vector3.up - BACKWARDS_FACTOR * cacheRBT.forward;
			vector.Normalize();
			vector *= Mathf.Clamp(RB.mass, 0f, maxMass) * accel;
			RB.AddForce(vector, ForceMode.Impulse);
			// Torque grows with the body's tilt from upright, e.g. a 90° tilt gives 0.002777778 ×
			// 90 = 0.25 of clamped mass × torque × charge multiplier.
			float num2 = ((!_hasWingsOrLegsOrHoverBlades) ? (0.002777778f * Vector3.Angle(Vector3.up, cacheRBT.up) * Mathf.Clamp(RB.mass, 0f, maxMass) * torqueNoWings * num) : (0.002777778f * Vector3.Angle(Vector3.up, cacheRBT.up) * Mathf.Clamp(RB.mass, 0f, maxMass) * torqueWithWings * num));
			float num3 = Vector3.Angle(Vector3.up, cacheRBT.right);
			float num4 = Vector3.Angle(Vector3.up, -cacheRBT.right);
			// The sign of the roll about forward depends on whether the right side or the left
			// side points closer to world up.
			if (num3 < num4)
			{
				RB.AddTorque(cacheRBT.forward * (0f - num2), ForceMode.Impulse);
			}
			else
			{
				RB.AddTorque(cacheRBT.forward * num2, ForceMode.Impulse);
			}
		}
	}

	public void FireSFX(bool useTime)
	{
		// Blink mode uses the configured chargeTime as the limit; otherwise the fixed two-second
		// limit applies.
		float num = MAX_CHARGE_TIME;
		if (ARBlinkDataContainer.IsLogicActive)
		{
			num = ARBlinkDataContainer.Data.chargeTime;
		}
		if (!useTime || !(TimeC.time - _chargeStartTime > num))
		{
			GameObject gameObject = gameObjectPool.Use(fireSFX, null, AddSFXComponents);
			gameObject.SetActive(true);
			gameObject.transform.position = base.transform.position;
			gameObject.transform.parent = base.transform;
			ParticleSystem componentInChildren = gameObject.GetComponentInChildren<ParticleSystem>();
			componentInChildren.Simulate(0f, true);
			componentInChildren.Play(true);
			// Charge, active and loop sounds are stopped, but the fire sound plays only in blink
			// mode.
			Fabric.EventManager.Instance.PostEvent(chargeSound, Fabric.EventAction.StopSound, null, base.gameObject);
			Fabric.EventManager.Instance.PostEvent(activeSound, Fabric.EventAction.StopSound, null, base.gameObject);
			Fabric.EventManager.Instance.PostEvent(loopSound, Fabric.EventAction.StopSound, null, base.gameObject);
			if (ARBlinkDataContainer.IsLogicActive)
			{
				Fabric.EventManager.Instance.PostEvent(fireSound, Fabric.EventAction.PlaySound, null, base.gameObject);
			}
		}
	}

	public void StartCharge()
	{
		if (ARBlinkDataContainer.IsLogicActive)
		{
			Fabric.EventManager.Instance.PostEvent(chargeSound, Fabric.EventAction.PlaySound, null, base.gameObject, new Fabric.InitialiseParameters
			{
				_volume = new Fabric.InitialiseParameter<float>
				{
					Value = 1000f
				}
			});
		}
		else
		{
			Fabric.EventManager.Instance.PostEvent(chargeSound, Fabric.EventAction.PlaySound, null, base.gameObject);
		}
	}

	private void Update()
	{
		if (_isOwnedByPlayer)
		{
			ProcessLocalPlayer();
		}
		else
		{
			ProcessRemotePlayer();
		}
	}

	private void ProcessLocalPlayer()
	{
		if (ARBlinkDataContainer.IsLogicActive)
		{
			// For half a second after a blink fires, every frame spawns a fire effect, and while
			// ticks remain it pushes the body.
			if (TimeC.time - timeLastUsed < 0.5f)
			{
				Vector3 position = base.transform.position;
				finishedForce = false;
				harManager.PulseAR(false);
				GameObject gameObject = gameObjectPool.Use(fireSFX, null, AddSFXComponents);
				gameObject.SetActive(true);
				gameObject.transform.position = position;
				gameObject.transform.parent = base.transform;
				ParticleSystem componentInChildren = gameObject.GetComponentInChildren<ParticleSystem>();
				componentInChildren.Simulate(0f, true);
				componentInChildren.Play(true);
				if (applyBlinkForceTicks > 0)
				{
					Simulation.SimulationCamera.DynamicDistance = 3f + ARBlinkDataContainer.Data.forceMultiplier * 0.1f;
					// Upward dashes go through the ceiling manager at the current height, so the
					// height limit can reduce the climb.
					if (_blinkAccel.y > 0.1f)
					{
						RB.AddForce(ceilingHeightManager.ApplyMaxCeilingToForce(_blinkAccel, position.y), ForceMode.VelocityChange);
					}
					else
					{
						RB.AddForce(_blinkAccel, ForceMode.VelocityChange);
					}
					applyBlinkForceTicks--;
				}
			}
			else if (!finishedForce)
			{
				finishedForce = true;
			}
			bool isBlinkKeyPressed = IsBlinkKeyPressed;
			// Releasing the key clears fired, so the next blink needs a fresh press after the
			// cooldown.
			if (!isBlinkKeyPressed)
			{
				fired = false;
				Fabric.EventManager.Instance.PostEvent(chargeSound, Fabric.EventAction.StopSound, null, base.gameObject);
			}
			if (TimeC.time - timeLastUsed > ARBlinkDataContainer.Data.cooldownTime && !fired)
			{
				if (!isBlinkKeyPressed && _lastInput)
				{
					_lastInput = false;
				}
				if (isBlinkKeyPressed && !_lastInput)
				{
					_chargeStartTime = TimeC.time;
					harManager.StartCharge();
					_lastInput = true;
				}
				// The blink triggers only after the key is held longer than chargeTime while the
				// part is active; the timestamp is copied to blinkData.
				if (isBlinkKeyPressed && _lastInput && isActive && TimeC.time - _chargeStartTime > ARBlinkDataContainer.Data.chargeTime)
				{
					harManager.PulseAR(false);
					fired = true;
					timeLastUsed = TimeC.time;
					blinkData.timeLastUsed = timeLastUsed;
				}
			}
			return;
		}
		// Without blink logic, releasing the key after a press calls PulseAR(true), and holding
		// past two seconds calls PulseAR(false) on every frame until release.
		if (!cubeInput.PulseAR && _lastInput)
		{
			_lastInput = false;
			harManager.PulseAR(true);
		}
		if (cubeInput.PulseAR && !_lastInput)
		{
			_chargeStartTime = TimeC.time;
			harManager.StartCharge();
			_lastInput = true;
		}
		if (cubeInput.PulseAR && _lastInput && isActive && TimeC.time - _chargeStartTime > MAX_CHARGE_TIME)
		{
			harManager.PulseAR(false);
		}
	}

	private void ProcessRemotePlayer()
	{
		// Remote parts play the effect without the timing check, then clear the flag so it plays
		// once per pulse.
		if (cubeInput.PulseAR)
		{
			FireSFX(false);
			cubeInput.ClearPulseAR();
		}
	}

	private void OnEnable()
	{
		if (_initialized && _isOwnedByPlayer)
		{
			harManager.Add(this);
			_chargeStartTime = TimeC.time;
			_lastInput = false;
		}
	}

	private void OnDisable()
	{
		// Unregisters only what OnEnable registered, which is the initialized part owned by the
		// local player.
		if (_initialized && _isOwnedByPlayer)
		{
			harManager.Remove(this);
		}
	}
}
