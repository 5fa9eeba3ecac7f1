/*
 * Drives a rotating radar dish on a machine. Every few dozen ticks it scans live opponents, tracks
 * which are within horizontal range, and picks the nearest one not hidden by jammers as its
 * target. It then turns the dish and lights range indicator objects toward that target. Start
 * resolves the owner and team, then calls OnEnable, which registers the radar with the mediator,
 * the destruction event and the tick loop; OnDisable undoes each of those. Tick runs FindTarget
 * first, and runs RotateDish and SetIndicators only while the owner's machine is in camera range.
 * Range changes reach EnemyRadarMediator as enter and exit notices recorded in _playersInRange.
 */
using System;
using System.Collections.Generic;
using CustomClasses;
using CustomClasses.Mothership;
using CustomClasses.Simulation;
using Fabric;
using Framework.Tick;
using Simulation;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

public sealed class CubeEnemyRadar : MonoBehaviour, IOverclockable, IOverclockableForRemotePlayer, ITickable, ISkipCubeCombining
{
	[Inject(true)]
	internal MachineRootContainer machineRootContainer
	{
		private get;
		set;
	}

	[Inject(true)]
	internal RigidbodyDataContainer rigidbodyDataContainer
	{
		private get;
		set;
	}

	[Inject(true)]
	internal MachinesContainer machinesContainer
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
	internal SpectateTarget spectateTarget
	{
		private get;
		set;
	}

	[Inject(true)]
	internal LivePlayersContainer livePlayersContainer
	{
		private get;
		set;
	}

	[Inject(true)]
	internal EnemyRadarMediator mediator
	{
		private get;
		set;
	}

	[Inject(true)]
	internal MachineSpawnDispatcher machineSpawnDispatcher
	{
		private get;
		set;
	}

	[Inject(true)]
	internal CubeJammerManager jammerManager
	{
		private get;
		set;
	}

	[Inject(true)]
	internal DestructionReporter destructionReporter
	{
		private get;
		set;
	}

	[Inject(true)]
	internal CameraHelper cameraHelper
	{
		private get;
		set;
	}

	[Inject(true)]
	internal GameStartDispatcher gameStart
	{
		private get;
		set;
	}

	public int ownerId { get; private set; }

	public float GetRange()
	{
		return this._currentRange;
	}

	public float GetPower()
	{
		return this._currentPower;
	}

	/// <summary>
	/// Scales the base range and power by the level multipliers and caches the squared range for
	/// FindTarget. Example: range 50 with radarRange 1.2 gives 60, squared 3600.
	/// </summary>
	public void LevelUp(OverclockerLevelData levelData)
	{
		this._currentRange = this.range * levelData.radarRange;
		this._currentRangeSquared = this._currentRange * this._currentRange;
		this._currentPower = this.antiJammerPower * levelData.radarPower;
	}

	/// <summary>
	/// Bound to the machine-destroyed event in OnEnable; it reports the destroyed owner as out of
	/// range so the mediator gets that player's exit notice right away.
	/// </summary>
	private void HandleOnDestroyed(int ownerId)
	{
		this.UpdatePlayerInRange(false, ownerId);
	}

	private void Start()
	{
		// Staggers radars: each new radar takes the next value of a shared counter that wraps at
		// 36 (0, 1, ... 35, then 0 again), so different radars scan on different ticks.
		this._lastTargetCheck = CubeEnemyRadar._StartFrame++;
		CubeEnemyRadar._StartFrame %= CubeEnemyRadar.CHECK_FOR_NEW_TARGET_EVERY_X_FRAMES;
		// Ranges of exactly 110 and 115 are replaced before the current range is derived, and
		// LevelUp later scales the replaced value.
		if (this.range == 110f)
		{
			this.range = 55f;
		}
		else if (this.range == 115f)
		{
			this.range = 85f;
		}
		this._currentRange = this.range;
		this._currentRangeSquared = this._currentRange * this.range;
		this._currentPower = this.antiJammerPower;
		GameObject machineBoard = GameUtility.GetMachineBoard(base.transform);
		this.ownerId = this.machineRootContainer.GetPlayerFromRoot(TargetType.Player, machineBoard);
		this._isOnMyTeam = this.playerTeamsContainer.IsOnMyTeam(TargetType.Player, this.ownerId);
		this._teamId = this.playerTeamsContainer.GetPlayerTeam(TargetType.Player, this.ownerId);
		this._initialized = true;
		// Unity runs OnEnable before Start, while _initialized was still false, so that call
		// returned early and registration is done here instead.
		this.OnEnable();
		// Outside multiplayer, scanning may begin at once; in multiplayer FindTarget stays idle
		// until the game start callback fires.
		if (WorldSwitching.IsMultiplayer())
		{
			this.gameStart.Register(new Action(this.OnGameStart));
		}
		else
		{
			this._battleStarted = true;
		}
		if (WorldSwitching.GetGameState() != GameState.DamageSimulator)
		{
			for (int i = 0; i < this.indicators.Length; i++)
			{
				GameObject gameObject = this.indicators[i];
				if (gameObject != null)
				{
					gameObject.SetActive(false);
				}
			}
		}
	}

	private void OnGameStart()
	{
		this._battleStarted = true;
		// Setting the counter to -36 delays the first scan: it must climb to 37, which takes 73
		// ticks, so the scan runs on the 74th.
		this._lastTargetCheck = -CubeEnemyRadar.CHECK_FOR_NEW_TARGET_EVERY_X_FRAMES;
	}

	private void FindTarget()
	{
		if (!this._battleStarted)
		{
			return;
		}
		// A scan runs when the counter exceeds 36. Each scan resets it to 0 and every other tick
		// adds 1, so a radar scans once every 38 ticks.
		if (this._lastTargetCheck > 0 && this._lastTargetCheck > CubeEnemyRadar.CHECK_FOR_NEW_TARGET_EVERY_X_FRAMES)
		{
			this._inCameraRange = this.cameraHelper.InRangeToMachine(TargetType.Player, this.ownerId, 100f, true);
			// With the radar system disabled the counter is not reset, so this branch and
			// SetIndicators run on every tick.
			if (!LobbyClientUnity.radarSystemEnabled)
			{
				return;
			}
			FasterList<int> livePlayersByTypeInt = this.livePlayersContainer.GetLivePlayersByTypeInt(0);
			int count = livePlayersByTypeInt.Count;
			int[] array = livePlayersByTypeInt.ToArrayFast();
			float num = float.PositiveInfinity;
			Rigidbody currentTarget = this._currentTarget;
			this._currentTarget = null;
			for (int i = 0; i < count; i++)
			{
				int num2 = array[i];
				if (this.IsOpponent(num2))
				{
					Rigidbody rigidBodyData = this.rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, num2, this.machinesContainer.GetActiveMachineId(TargetType.Player, num2));
					if (rigidBodyData != null)
					{
						// Distance is measured in the horizontal plane: the target's height is set
						// to the dish's, and comparing squared lengths avoids a square root.
						Vector3 position = rigidBodyData.transform.position;
						Vector3 position2 = this.vertTrans.position;
						position.y = position2.y;
						float sqrMagnitude = (position2 - position).sqrMagnitude;
						bool flag = sqrMagnitude < this._currentRangeSquared;
						// Every opponent with a body gets an in-range update, including
						// jammer-invisible ones. Invisibility only stops a player from becoming
						// the target, and the strictly-smaller test keeps the first of two equally
						// near opponents.
						this.UpdatePlayerInRange(flag, num2);
						if (flag && sqrMagnitude < num && !this.jammerManager.IsInvisible(num2))
						{
							num = sqrMagnitude;
							this._currentTarget = rigidBodyData;
						}
					}
				}
			}
			// Audio plays only when the chosen target changed. It plays for the owner, who also
			// has the searching loop toggled, or for a spectator watching the owner.
			if (currentTarget != this._currentTarget)
			{
				if (this.playerTeamsContainer.IsMe(this.ownerId, TargetType.Player))
				{
					if (this._currentTarget == null)
					{
						Fabric.EventManager.Instance.PostEvent(CubeEnemyRadar.AUDIO_TARGET_LOST, EventAction.PlaySound, null, base.gameObject);
						Fabric.EventManager.Instance.PostEvent(CubeEnemyRadar.AUDIO_LOOP_SEARCHING, EventAction.PlaySound, null, base.gameObject);
					}
					else
					{
						Fabric.EventManager.Instance.PostEvent(CubeEnemyRadar.AUDIO_TARGET_ACQUIRED, EventAction.PlaySound, null, base.gameObject);
						Fabric.EventManager.Instance.PostEvent(CubeEnemyRadar.AUDIO_LOOP_SEARCHING, EventAction.StopSound, null, base.gameObject);
					}
				}
				else if (this.spectateTarget == this.ownerId)
				{
					if (this._currentTarget == null)
					{
						Fabric.EventManager.Instance.PostEvent(CubeEnemyRadar.AUDIO_TARGET_LOST, EventAction.PlaySound, null, base.gameObject);
					}
					else
					{
						Fabric.EventManager.Instance.PostEvent(CubeEnemyRadar.AUDIO_TARGET_ACQUIRED, EventAction.PlaySound, null, base.gameObject);
					}
				}
			}
			this._lastTargetCheck = 0;
		}
		else
		{
			this._lastTargetCheck++;
		}
	}

	private bool IsOpponent(int key)
	{
		return this.playerTeamsContainer.GetPlayerTeam(TargetType.Player, key) != this._teamId;
	}

	/// <summary>
	/// Notifies the mediator only on transitions, so repeated in-range scans send one enter notice
	/// and one exit notice per stay; the set records who has been entered.
	/// </summary>
	private void UpdatePlayerInRange(bool isInRange, int otherPlayerId)
	{
		if (isInRange && !this._playersInRange.Contains(otherPlayerId))
		{
			this.mediator.PlayerEnteredRange(otherPlayerId, this);
			this._playersInRange.Add(otherPlayerId);
		}
		else if (!isInRange && this._playersInRange.Contains(otherPlayerId))
		{
			this.mediator.PlayerExitedRange(otherPlayerId, this);
			this._playersInRange.Remove(otherPlayerId);
		}
	}

	/// <summary>
	/// Returns the live set, so callers see later changes, and anything they change affects the
	/// next transition checks.
	/// </summary>
	public HashSet<int> GetPlayersInRangeList()
	{
		return this._playersInRange;
	}

	/// <summary>
	/// Each pivot turns about its local Z axis. The target direction is projected onto the plane
	/// normal to the pivot's forward axis; its angle to the pivot's up vector gives the turn, and
	/// the sign of its dot product with right gives the direction. Each step is capped at
	/// rotationSpeed*deltaSec degrees, for example 1 deg/s at 0.02 s gives 0.02 degrees. With no
	/// active target, the horizontal pivot simply spins at rotationSpeed.
	/// </summary>
	private void RotateDish(float deltaSec)
	{
		if (this._currentTarget != null && this._currentTarget.gameObject.activeInHierarchy)
		{
			Vector3 vector = this._currentTarget.worldCenterOfMass - this.vertTrans.position;
			float num = Vector3.Dot(vector, this.horizTrans.forward);
			Vector3 vector2 = vector - this.horizTrans.forward * num;
			vector2.Normalize();
			float num2 = Vector3.Angle(vector2, this.horizTrans.up);
			float num3 = -1f * Mathf.Sign(Vector3.Dot(vector2, this.horizTrans.right));
			if (num2 > this.rotationSpeed * deltaSec)
			{
				num2 = this.rotationSpeed * deltaSec;
			}
			this.horizTrans.Rotate(new Vector3(0f, 0f, num2 * num3), Space.Self);
			num = Vector3.Dot(vector, this.vertTrans.forward);
			Vector3 vector3 = vector - this.vertTrans.forward * num;
			vector3.Normalize();
			num2 = Vector3.Angle(vector3, this.vertTrans.up);
			num3 = -1f * Mathf.Sign(Vector3.Dot(vector3, this.vertTrans.right));
			if (num2 > this.rotationSpeed * deltaSec)
			{
				num2 = this.rotationSpeed * deltaSec;
			}
			float num4 = num2 * num3;
			Vector3 localEulerAngles = this.vertTrans.localEulerAngles;
			// Pitch is applied only when the new local Z angle stays inside the
			// (minDishAngle, maxDishAngle) range; at or outside it the pitch step is skipped.
			if (num4 + localEulerAngles.z > this.minDishAngle)
			{
				float num5 = num2 * num3;
				Vector3 localEulerAngles2 = this.vertTrans.localEulerAngles;
				if (num5 + localEulerAngles2.z < this.maxDishAngle)
				{
					this.vertTrans.Rotate(new Vector3(0f, 0f, num2 * num3), Space.Self);
				}
			}
			return;
		}
		this.horizTrans.Rotate(new Vector3(0f, 0f, this.rotationSpeed * deltaSec));
	}

	private void SetIndicators()
	{
		// Runs only while the counter is above 36. Because Tick calls FindTarget first, that is
		// the tick where the counter has just reached 37, one tick before a scan, or every tick
		// while the radar system is disabled.
		if (this._lastTargetCheck <= CubeEnemyRadar.CHECK_FOR_NEW_TARGET_EVERY_X_FRAMES)
		{
			return;
		}
		int num = this.indicators.Length;
		if (this._currentTarget != null)
		{
			// This distance is the full 3D distance to the target's centre of mass, not the
			// horizontal one used for scanning.
			float num2 = Vector3.Distance(this._currentTarget.worldCenterOfMass, this.vertTrans.position);
			// Indicator 0 is always on; indicator i lights when the target is nearer than range
			// minus i steps of range/count. Example: range 50 with 4 indicators gives a step of
			// 12.5, so at distance 30 indicators 0 and 1 light (30 < 37.5) but indicator 2 does
			// not (30 < 25 fails).
			float num3 = this._currentRange / num;
			for (int i = 0; i < num; i++)
			{
				GameObject gameObject = this.indicators[i];
				if (!(gameObject == null))
				{
					if (i == 0)
					{
						gameObject.SetActive(true);
					}
					else if (num2 < this._currentRange - i * num3)
					{
						gameObject.SetActive(true);
					}
					else
					{
						gameObject.SetActive(false);
					}
				}
			}
		}
		else
		{
			for (int j = 0; j < num; j++)
			{
				GameObject gameObject2 = this.indicators[j];
				if (!(gameObject2 == null))
				{
					if (j == 0)
					{
						gameObject2.SetActive(true);
					}
					else
					{
						gameObject2.SetActive(false);
					}
				}
			}
		}
	}

	public void Tick(float deltaSec)
	{
		// A non-positive delta skips the whole tick, so the scan counter does not advance either.
		if (deltaSec <= 0f)
		{
			return;
		}
		this.FindTarget();
		// _inCameraRange starts true and is refreshed only on scan ticks.
		if (!this._inCameraRange)
		{
			return;
		}
		this.RotateDish(deltaSec);
		this.SetIndicators();
	}

	private void OnDisable()
	{
		if (!this._initialized)
		{
			return;
		}
		this._currentTarget = null;
		// Sends an exit notice for each tracked player before clearing the set, so the mediator is
		// left with no entries from this radar; each step here mirrors one in OnEnable.
		foreach (int key in this._playersInRange)
		{
			this.mediator.PlayerExitedRange(key, this);
		}
		this._playersInRange.Clear();
		this.mediator.Remove(this.ownerId, this._isOnMyTeam, this);
		this.destructionReporter.OnMachineDestroyed -= this.HandleOnDestroyed;
		if (WorldSwitching.GetGameState() != GameState.DamageSimulator)
		{
			TickBehaviour.Instance.Remove(this);
			if (this.playerTeamsContainer.IsMe(this.ownerId, TargetType.Player))
			{
				Fabric.EventManager.Instance.PostEvent(CubeEnemyRadar.AUDIO_LOOP_SEARCHING, EventAction.StopSound, null, base.gameObject);
			}
		}
	}

	private void OnEnable()
	{
		if (!this._initialized)
		{
			return;
		}
		this.mediator.Add(this.ownerId, this);
		this.destructionReporter.OnMachineDestroyed += this.HandleOnDestroyed;
		if (WorldSwitching.GetGameState() != GameState.DamageSimulator)
		{
			TickBehaviour.Instance.Add(this);
			if (this.playerTeamsContainer.IsMe(this.ownerId, TargetType.Player))
			{
				Fabric.EventManager.Instance.PostEvent(CubeEnemyRadar.AUDIO_LOOP_SEARCHING, EventAction.PlaySound, null, base.gameObject);
			}
		}
	}

	private const int CHECK_FOR_NEW_TARGET_EVERY_X_FRAMES = 36;

	private static int _StartFrame;

	public Transform horizTrans;

	public Transform vertTrans;

	public float rotationSpeed = 1f;

	public float minDishAngle = 300f;

	public float maxDishAngle = 345f;

	public GameObject[] indicators;

	public float range = 50f;

	public float antiJammerPower = 3f;

	private Rigidbody _currentTarget;

	/// <summary>
	/// Counts ticks since the last scan; it also decides when SetIndicators may run.
	/// </summary>
	private int _lastTargetCheck;

	private HashSet<int> _playersInRange = new HashSet<int>();

	private bool _isOnMyTeam;

	private int _teamId;

	private bool _initialized;

	private float _currentRange;

	private float _currentRangeSquared;

	private float _currentPower;

	private bool _battleStarted;

	private bool _inCameraRange = true;

	private static readonly string AUDIO_LOOP_SEARCHING = "KUB_DEMO_fabric_Radar_Searching_Loop";

	private static readonly string AUDIO_TARGET_ACQUIRED = "KUB_DEMO_fabric_Radar_TargetAcquired";

	private static readonly string AUDIO_TARGET_LOST = "KUB_DEMO_fabric_Radar_TargetLost";
}
