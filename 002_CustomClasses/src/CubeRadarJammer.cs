/*
 * Spins a jammer cube's top part faster the more enemy radars cover its owner, and plays a start
 * sound for the local or spectated owner when jamming begins. It also reports its power to
 * CubeJammerManager. Start resolves the owner and machine from the machine board, derives the
 * spotting-time reduction from the power tier, subscribes to EnemyRadarMediator range events and
 * then registers through OnEnable. Range events keep _radarCount, from which ComputeCurrentSpeed
 * sets a target spin speed and acceleration. Tick eases the spin toward that target, while
 * PhysicsTick decides whether the owner is close enough to the camera to animate at all.
 */
using System.Collections;
using Framework.Tick;
using Simulation;
using Svelto.IoC;
using UnityEngine;

public class CubeRadarJammer : MonoBehaviour, IOverclockable, IOverclockableForRemotePlayer, ITickable, IPhysicallyTickable, ISkipCubeCombining
{
	[Inject(true)]
	internal MachineRootContainer machineRootContainer { private get; set; }

	[Inject(true)]
	internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

	[Inject(true)]
	internal SpectateTarget spectateTarget { private get; set; }

	[Inject(true)]
	internal CubeJammerManager manager { private get; set; }

	[Inject(true)]
	internal EnemyRadarMediator radarMediator { private get; set; }

	[Inject(true)]
	internal CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher switchDispatcher { private get; set; }

	[Inject(true)]
	internal CameraHelper cameraHelper { private get; set; }

	/// <summary>
	/// Counts radars covering the owner. The sound fires only on the change from 0 to 1, so a
	/// second overlapping radar stays silent, and only for the local owner or the one being
	/// spectated.
	/// </summary>
	private void HandleOnRangeEnter(int playerId, CubeEnemyRadar radar)
	{
		if (playerId == this._ownerId)
		{
			this._radarCount += 1;

			if (gameObject.activeInHierarchy && this._radarCount == 1)
			{
				if (this._isLocal || (int) this.spectateTarget == this._ownerId)
				{
					this.PlaySound();
				}
			}
			this.ComputeCurrentSpeed();
		}
	}

	private void PlaySound()
	{
		if (LobbyClientUnity.radarSystemEnabled)
		{
			Fabric.EventManager.Instance.PostEvent("Radar_Jammer_Start", Fabric.EventAction.PlaySound, null, gameObject);
		}
	}

	/// <summary>
	/// Run through TaskRunner after a machine switch; the count is read again after the wait, so no
	/// sound plays if jamming ended in the meantime.
	/// </summary>
	private IEnumerator PlaySoundDelayed(float delay)
	{
		yield return WaitCache.GetWait(delay);
		
		if (this._radarCount > 0)
		{
			this.PlaySound();
		}

		yield break;
	}

	private void HandleOnRangeExit(int playerId, CubeEnemyRadar radar)
	{
		// The count > 0 check keeps the byte counter from wrapping to 255 on an exit with no
		// matching enter.
		if (playerId == this._ownerId && this._radarCount > 0)
		{
			this._radarCount -= 1;
			this.ComputeCurrentSpeed();
		}
	}

	private void Start()
	{
		// Only powers 3, 5, 7 and 9 give a spotting reduction; any other value leaves it at 0.
		// Tier 9 also raises power to 9.5, which LevelUp later scales.
		if (this.power == 3f)
		{
			this._spottingTimeReduction = 1f;
		}
		else if (this.power == 5f)
		{
			this._spottingTimeReduction = 2.25f;
		}
		else if (this.power == 7f)
		{
			this._spottingTimeReduction = 3.25f;
		}
		else if (this.power == 9f)
		{
			this._spottingTimeReduction = 7.5f;
			this.power += 0.5f;
		}
		this._power = this.power;
		this._targetRotationSpeed = 0f;
		// With the default speeds, (1080 - 180) / 9 = 100 of target speed per extra radar.
		this._stepSpeed = (this.maxSpeed - this.minSpeed) / 9f;
		GameObject machineBoard = GameUtility.GetMachineBoard(transform);
		this._ownerId = (byte) machineRootContainer.GetPlayerFromRoot(TargetType.Player, machineBoard);
		this._onMachineId = (byte) machineRootContainer.GetMachineIdFromRoot(TargetType.Player, machineBoard);
		this._isLocal = playerTeamsContainer.IsMe(_ownerId, TargetType.Player);
		this._isOnMyTeam = playerTeamsContainer.IsOnMyTeam(TargetType.Player, _ownerId);
		this._initialized = true;
		this.radarMediator.OnRangeEnter += HandleOnRangeEnter;
		this.radarMediator.OnRangeExit += HandleOnRangeExit;
		if (this._isLocal)
		{
			this.switchDispatcher.onLocalSwitchMachine += LocalMachineSwitched;
		}
		// Unity calls OnEnable before Start, while _initialized is still false, so that call does
		// nothing and this one does the first registration.
		this.OnEnable();
	}

	public void LevelUp(OverclockerLevelData levelData)
	{
		if (!LobbyClientUnity.radarSystemEnabled)
		{
			return;
		}
		// _power is recomputed from the base power rather than the previous value, so level-ups
		// don't compound; only the change goes to the manager. E.g. base 9.5 at multiplier 1.2
		// gives 11.4 and a delta of 1.9.
		float prevPower = this._power;
		this._power = this.power * levelData.jammerPower;
		float delta = this._power - prevPower;
		if (delta != 0)
		{
			this.manager.UpdateJammerPower(_ownerId, delta);
		}
	}

	public void Tick(float deltaSec)
	{
		if (deltaSec <= 0)
		{
			return;
		}

		VisualTick(deltaSec);
	}

	private void VisualTick(float deltaSec)
	{
		if (!this._inRange)
		{
			return;
		}

		float accel;

		// Slowing down uses a fixed rate of 700 per second, higher than the 600 cap on speeding
		// up.
		if (this._targetRotationSpeed < this._currentRotationSpeed)
		{
			accel = 700f;
		}
		else
		{
			accel = this._acceleration;
		}

		this._currentRotationSpeed = Mathf.MoveTowards(this._currentRotationSpeed, this._targetRotationSpeed, accel * deltaSec);

		// At or below 0.1 the part counts as stopped and the multiplier drops to 0.5, so each
		// spin-up starts at half speed and reaches full speed after (1 - 0.5) / 2.5 = 0.2 s.
		if (this._currentRotationSpeed > 0.1f)
		{
			this.top.Rotate(-Vector3.up * this._currentRotationSpeed * _rotationSpeedMult * deltaSec, Space.Self);
			_rotationSpeedMult += deltaSec * 2.5f;
			_rotationSpeedMult = Mathf.Min(1f, _rotationSpeedMult);
			return;
		}

		this._rotationSpeedMult = 0.5f;
	}

	private void LocalMachineSwitched(int playerId, int machineId)
	{
		// Replays the start sound after a 0.97 s delay when the local player switches back to this
		// machine while it is still jammed.
		if (LobbyClientUnity.radarSystemEnabled && this._isLocal && this._onMachineId == machineId && this._radarCount > 0)
		{
			TaskRunner.Instance.Run(this.PlaySoundDelayed(0.97f));
		}
	}

	public float GetPower()
	{
		return this._power;
	}

	public float GetSpottingReduction()
	{
		return this._spottingTimeReduction;
	}

	private void ComputeCurrentSpeed()
	{
		// E.g. 3 radars give 180 + 100 × 2 = 380; from 10 radars up the target stays at 1080.
		// Acceleration is at least 2 × 100 = 200, 400 for 4 radars, and capped at 600 from 6
		// radars up.
		int radarCount = Mathf.Min(this._radarCount, MAX_RADAR_JAMMING);
		this._targetRotationSpeed = (this._radarCount > 0) ? this.minSpeed + this._stepSpeed * (radarCount - 1) : 0f;

		radarCount = Mathf.Max(2, this._radarCount);
		this._acceleration = Mathf.Min(600f, radarCount * ACCELERATION_MULT);
	}

	private void OnEnable()
	{
		// Registration is skipped when the radar system is off or in the damage simulator;
		// OnDisable tests the same conditions before removing.
		if (this._initialized && LobbyClientUnity.radarSystemEnabled && WorldSwitching.GetGameState() != GameState.DamageSimulator)
		{
			this.manager.AddJammer(this._ownerId, this);
			TickBehaviour.Instance.AddPhysical(this);
			TickBehaviour.Instance.Add(this);
		}
	}

	private void OnDisable()
	{
		if (this._initialized && LobbyClientUnity.radarSystemEnabled && WorldSwitching.GetGameState() != GameState.DamageSimulator)
		{
			this.manager.RemoveJammer(this._ownerId, this._isOnMyTeam, this);
			TickBehaviour.Instance.RemovePhysical(this);
			TickBehaviour.Instance.Remove(this);
			// Resetting the current speed makes a re-enabled jammer spin up from rest.
			this._currentRotationSpeed = 0f;
		}
	}

	private void OnDestroy()
	{
		this.radarMediator.OnRangeEnter -= HandleOnRangeEnter;
		this.radarMediator.OnRangeExit -= HandleOnRangeExit;
		if (this._isLocal)
		{
			this.switchDispatcher.onLocalSwitchMachine -= LocalMachineSwitched;
		}
	}

	public void PhysicsTick(float deltaSec)
	{
		// Read by VisualTick; while the owner's machine is beyond 75 units of the camera, the top
		// is not animated.
		this._inRange = cameraHelper.InRangeToMachine(TargetType.Player, _ownerId, 75f, true);
	}

	/// <summary>
	/// Radar count above which the target speed stops rising.
	/// </summary>
	private const int MAX_RADAR_JAMMING = 10;

	private const float ACCELERATION_MULT = 100f;

	private const int ACCELERATION_RADARS_MAX = 6;

	private const int DECELERATION_RADARS = 7;

	public Transform top;

	/// <summary>
	/// Base power as set on the prefab; Start may raise tier 9 to 9.5, and LevelUp multiplies it
	/// into _power.
	/// </summary>
	public float power = 2f;

	public float minSpeed = 180f;

	public float maxSpeed = 1080f;

	private float _rotationSpeedMult = 0.5f;

	private byte _radarCount;

	private float _currentRotationSpeed;

	private float _targetRotationSpeed;

	private float _stepSpeed;

	private byte _ownerId;

	private byte _onMachineId;

	private bool _isLocal;

	private float _power;

	private bool _isOnMyTeam;

	private bool _initialized;

	private float _acceleration;

	private bool _inRange;

	private float _spottingTimeReduction;
}
