/*
 * Drives a continuous beam weapon that damages enemy structures and heals allied machines. Each
 * fire tick, FireWeapon(bool,bool,bool) updates timers and auto-aim through SetState, raycasts
 * along the muzzle direction, and adds the tick's duration to the hit cube's running total in
 * per-target timing tables. At randomised intervals, ComputeHits turns those totals into damage
 * and heal amounts through the damage and healing propagators and sends them as commands. Beam
 * state is broadcast separately on a fixed cadence. Remote copies of the weapon do not raycast;
 * they take state from OnNanoBeamFired events and redraw the beam in NanoUpdateTick.
 */
using System;
using System.Collections.Generic;
using Svelto.Command;
using Svelto.DataStructures;
using UnityEngine;
using Simulation;

namespace Simulation
{
	internal sealed class InternalNanoBeam : InternalBaseWeapon, INotifyMachineRecoloured
	{
		/// <summary>
		/// Base beam length in world units, before the overclock and modifier factors are applied
		/// in UpdateMaxRange.
		/// </summary>
		private const float RANGE = 33f;

		private const int CHECK_NEW_TARGET_RATE = 15;

		private const float SEND_RATE = 0.1f;

		/// <summary>
		/// 255 marks "no tracked target"; every path that drops a target writes this value back,
		/// and AimWeapon compares against it.
		/// </summary>
		private int _currentTargetId = 255;

		private CubeHealingPropagator _healingPropagator;

		private NanoBeamGfxController _beamGfx;

		private BeamEffects _beamEffects;

		/// <summary>
		/// Shared by every instance: Start copies it into _lastTargetCheck and then increments it,
		/// so beams started one after another begin their target-recheck counters at different
		/// values.
		/// </summary>
		private static int _startFrame;

		/// <summary>
		/// Ticks since the last full search in FindClosestMachine; a new search runs once this
		/// exceeds 10 or when a search is forced.
		/// </summary>
		private int _lastTargetCheck;

		/// <summary>
		/// Seconds since the last ComputeHits flush, compared against _timerInterval.
		/// </summary>
		private float _timer;

		/// <summary>
		/// Seconds since the last state broadcast; FireWeapon sends a state message each time this
		/// passes 0.1333.
		/// </summary>
		private float _stateTimer;

		private float _timeStartedFiring;

		/// <summary>
		/// Fixed-step duration of the current tick, set by ComputeDelta and added to each hit
		/// cube's total by SaveCubeInfo.
		/// </summary>
		private float _dT;

		private float _lastTimeStamp;

		private bool _autoAimEnabled;

		private Vector3 _aimPoint;

		private Vector3 _aimPointLerp;

		private Transform _currentTarget;

		private int _damagePerSecond;

		private int _healPerSecond;

		private float _currentRange;

		private int _initialDamagePerSecond;

		private int _initialHealPerSecond;

		private RaycastHit _rcHit;

		/// <summary>
		/// Keyed first by target type and then by target id; each entry holds per-cube seconds of
		/// beam contact that have not been flushed yet.
		/// </summary>
		private Dictionary<TargetType, Dictionary<int, MachineHitInfo>> _cubesDamagedTiming = new Dictionary<TargetType, Dictionary<int, MachineHitInfo>>();

		/// <summary>
		/// Same layout as _cubesDamagedTiming, but for allied machines being healed.
		/// </summary>
		private Dictionary<TargetType, Dictionary<int, MachineHitInfo>> _cubesHealedTiming = new Dictionary<TargetType, Dictionary<int, MachineHitInfo>>();

		private Dictionary<TargetType, List<HitCubeInfo>> _destroyedCubes = new Dictionary<TargetType, List<HitCubeInfo>>();

		/// <summary>
		/// Starts at 0.2 seconds for the first flush, then is re-rolled between 0.125 and 0.166
		/// after each mid-beam flush.
		/// </summary>
		private float _timerInterval = 0.2f;

		private bool _hasHealed;

		private LastHitInfo _lastHitInfo = new LastHitInfo();

		/// <summary>
		/// State most recently received from the network, used to drive this beam's visuals when it
		/// belongs to another player.
		/// </summary>
		private NanoBeamState _remote_state = NanoBeamState.EmptyState;

		private Vector3 _remote_lastHitPoint;

		private float _rangeOC = 1f;

		private float _rangeModifier = 1f;

		/// <summary>
		/// Seconds spent mid-beam with manual aim and no cube hit; the next heal gets a bonus from
		/// this value and then clears it.
		/// </summary>
		private float _missingTime;

		private float _nextEpHitEffectTimer;

		private GameObject _hitEpEffect;

		internal bool isFiring;

		private IInjectableCommand _cachedStateCommand;

		private IInjectableCommand _cachedFireCommand;

		private IInjectableCommand _cachedFireBaseCommand;

		private IInjectableCommand _cachedFireTowerCommand;

		/// <summary>
		/// Reports whether the most recent recorded hit was on an ally; FireWeapon sets it.
		/// </summary>
		internal override bool healedLastFrame
		{
			get
			{
				return _hasHealed;
			}
		}

		internal bool ActiveFromWeaponryStatus
		{
			get
			{
				// Asks the shared weaponry status whether the owner is allowed to fire;
				// ComputeHits applies nothing while this is false.
				return _weaponryStatus.GetFiringStatus(_ownerId);
			}
		}

		public override bool needsFullQualityRotation
		{
			get
			{
				return isFiring;
			}
		}

		/// <summary>
		/// The effect timer is rolled first, before the base stats and the hit-effect table are
		/// stored and the damage and heal rates are derived.
		/// </summary>
		internal InternalNanoBeam(CubeHealingPropagator healingPropagator, NanoBeam bw)
			: base(bw, 0f, 0f)
		{
			UpdateEpHitTimer(true);
			_weaponHitEffects = bw.hitEffects;
			_healingPropagator = healingPropagator;
			InitWeaponVariables(bw);
		}

		private void InitWeaponVariables(NanoBeam bw)
		{
			_beamEffects = bw.beamEffects;
			// Base damage gets a 10% boost, rounded down; for example 100 becomes 110.
			_initialDamagePerSecond = Mathf.FloorToInt(bw.beamStats.damagePerSecond * 1.1f);
			_initialHealPerSecond = bw.beamStats.healPerSecond;
			// Deathmatch-style modes apply another 10% damage boost and cut healing to 75%, both
			// rounded down: damage 110 becomes 121 and heal 100 becomes 75.
			if (GameModeUtil.IsDeathmatchStyle(WorldSwitching.GetGameModeType()))
			{
				_initialDamagePerSecond = Mathf.FloorToInt(_initialDamagePerSecond * 1.1f);
				_initialHealPerSecond = Mathf.FloorToInt(_initialHealPerSecond * 0.75f);
			}
			// Current rates start at the initial values; LevelUp later rescales them from these
			// initial values, so boosts never compound.
			_damagePerSecond = _initialDamagePerSecond;
			_healPerSecond = _initialHealPerSecond;
		}

		protected override void InitializeWeapon()
		{
			base.InitializeWeapon();
			// Range is derived only after base initialisation, because UpdateMaxRange writes into
			// weaponStats and _weaponRaycast.
			UpdateMaxRange();
		}

		internal void Start(NanoBeam bw)
		{
			GameObject machineBoard = GameUtility.GetMachineBoard(transform);
			// The owner must be resolved before base.Start and the effect builders run, since both
			// read owner-dependent state such as _isLocalPlayerWeapon.
			_ownerId = _machineRootContainer.GetPlayerFromRoot(TargetType.Player, machineBoard);
			_isLocalPlayerWeapon = _playerTeamsContainer.IsMe(_ownerId, TargetType.Player);
			base.Start(bw);
			// InstantiateBeamEffects must run first: it creates _beamGfx, and the hit-effect and
			// muzzle-flash builders assign their objects into it.
			InstantiateBeamEffects();
			InstantiateHitEffects();
			InstantiateMuzzleFlash();
			_lastTargetCheck = _startFrame;
			_startFrame++;
		}

		protected override void OnSetOwner(int ownerPlayerId, int machineId)
		{
			// Subscribes to modifier 114002 for the owner; each change rescales the range through
			// OnNanoRangeModifierChanged.
			modifiers.AddListener(ownerPlayerId, 114002, OnNanoRangeModifierChanged);
		}

		private void OnNanoRangeModifierChanged(int modifierId, float value)
		{
			_rangeModifier = value;
			UpdateMaxRange();
		}

		/// <summary>
		/// The overclock multipliers are applied to the stored initial rates, so repeated level-ups
		/// replace the previous values instead of stacking on them.
		/// </summary>
		internal override void LevelUp(OverclockerLevelData levelData)
		{
			_damagePerSecond = Mathf.FloorToInt(levelData.nanoDamagePower * _initialDamagePerSecond);
			_healPerSecond = Mathf.FloorToInt(levelData.nanoHealPower * _initialHealPerSecond);
			_rangeOC = levelData.nanoRange;
			UpdateMaxRange();
		}

		private void UpdateMaxRange()
		{
			// Range is the product of three factors; for example overclock 1.2, base 33 and
			// modifier 1 give 39.6 units.
			_currentRange = _rangeOC * RANGE * _rangeModifier;
			// _beamGfx stays null until InstantiateBeamEffects runs, and that method copies
			// _currentRange itself.
			if (_beamGfx != null)
			{
				_beamGfx.MaxRange = _currentRange;
			}
			// The raycast reaches 5% beyond the beam length, so 33 becomes 34.65.
			weaponStats.ProjectileRange = _currentRange * 1.05f;
			_weaponRaycast.SetMaxRange(weaponStats.ProjectileRange);
		}

		internal override void OnEnable()
		{
			base.OnEnable();
			// The remote-fire event is only subscribed after initialisation; OnDisable applies the
			// same guard when unsubscribing, so the two stay paired.
			if (_isInitialized)
			{
				_remoteWeaponFire.OnNanoBeamFired += HandleOnNanoBeamFired;
			}
		}

		/// <summary>
		/// Every beam receives every broadcast, so the identity check keeps the state that belongs
		/// to this instance only.
		/// </summary>
		private void HandleOnNanoBeamFired(InternalNanoBeam nanoBeam, NanoBeamState state, Vector3 aimPoint, Vector3 hitPoint, int targetId)
		{
			if (this == nanoBeam)
			{
				// int.MinValue means the message carries no target, so the previously tracked
				// target id is kept.
				if (targetId != int.MinValue)
				{
					_currentTargetId = targetId;
				}
				_remote_lastHitPoint = hitPoint;
				_remote_state = state;
				// On the final shot the tracked target is cleared and the beam visuals are stopped
				// at once, instead of waiting for NanoUpdateTick.
				if (_remote_state.lastShot)
				{
					_currentTargetId = 255;
					PerformFireEffect(_remote_state, Vector3.up, 0f, null);
				}
				// Auto-aim stays on for every shot except the last, and the first shot snaps the
				// smoothed aim point.
				RemoteAimTarget(!state.lastShot, state.firstShot, aimPoint);
			}
		}

		/// <summary>
		/// Creates a hidden copy of an effect prefab that sits at the muzzle with its local
		/// transform reset. Unless dontTeamColor is false, each particle system in it is tagged
		/// DontTeamColor.
		/// </summary>
		private GameObject BuildEffectObject(GameObject prefab, bool dontTeamColor = true)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
			gameObject.transform.parent = _effects.MuzzleFlashLocation;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			if (dontTeamColor)
			{
				ParticleSystem[] componentsInChildren = gameObject.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem particleSystem in componentsInChildren)
				{
					CustomTags.AddHandler(particleSystem.gameObject, CustomTagEnum.DontTeamColor);
				}
			}
			gameObject.SetActive(false);
			return gameObject;
		}

		private void InstantiateBeamEffects()
		{
			// Enemy-coloured prefabs are used when _useEnemyEffects is set.
			GameObject gameObject = ((!_useEnemyEffects) ? _beamEffects.BeamPrefab : _beamEffects.BeamPrefab_E);
			GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject) as GameObject;
			try
			{
				// One prefab name gets special treatment: the renderers on its first child named
				// "Rail_Cannon_Smoke" are switched on.
				if (gameObject.name == "Nano_Beam_L10_E")
				{
					Transform[] componentsInChildren = gameObject2.GetComponentsInChildren<Transform>();
					foreach (Transform transform in componentsInChildren)
					{
						if (transform.gameObject.name == "Rail_Cannon_Smoke")
						{
							Renderer[] components = transform.gameObject.GetComponents<Renderer>();
							foreach (Renderer renderer in components)
							{
								renderer.enabled = true;
							}
							break;
						}
					}
				}
			}
			catch (Exception value)
			{
				// A failure here is only logged; the beam object is still parented and configured
				// below.
				Utility.Console.LogError(value);
			}
			gameObject2.transform.parent = _effects.MuzzleFlashLocation;
			gameObject2.transform.localPosition = Vector3.zero;
			gameObject2.transform.localRotation = Quaternion.identity;
			gameObject2.transform.localScale = Vector3.one;
			// The spawned beam prefab must carry a NanoBeamGfxController, because every later
			// effect call goes through _beamGfx.
			_beamGfx = gameObject2.GetComponent<NanoBeamGfxController>();
			_beamGfx.Effects = _beamEffects;
			_beamGfx.MaxRange = _currentRange;
		}

		/// <summary>
		/// Builds the six impact effects and hands each one to _beamGfx. Self-hit and dust use one
		/// prefab for both teams; the others pick the enemy variant when _useEnemyEffects is set.
		/// </summary>
		private void InstantiateHitEffects()
		{
			GameObject gameObject = BuildEffectObject((!_useEnemyEffects) ? _beamEffects.SuccessfulImpactPrefab : _beamEffects.SuccessfulImpactPrefab_E);
			_beamGfx.AttackingEffect = gameObject;
			gameObject = BuildEffectObject((!_useEnemyEffects) ? _beamEffects.SuccessfulHealPrefab : _beamEffects.SuccessfulHealPrefab_E);
			_beamGfx.HealingEffect = gameObject;
			gameObject = BuildEffectObject(_beamEffects.HitSelf);
			_beamGfx.HitSelfEffect = gameObject;
			gameObject = BuildEffectObject(_beamEffects.ImpactDust);
			_beamGfx.DustImpactEffect = gameObject;
			gameObject = BuildEffectObject((!_useEnemyEffects) ? _weaponHitEffects.protoniumHitPrefab : _weaponHitEffects.protoniumHitPrefab_E);
			_beamGfx.ProtoniumEffect = gameObject;
			gameObject = BuildEffectObject((!_useEnemyEffects) ? _weaponHitEffects.fusionShieldHitPrefab : _weaponHitEffects.fusionShieldHitPrefab_E);
			_beamGfx.FusionShieldEffect = gameObject;
		}

		private void InstantiateMuzzleFlash()
		{
			GameObject gameObject = BuildEffectObject((!_useEnemyEffects) ? _beamEffects.MuzzleFlashPrefab : _beamEffects.MuzzleFlashPrefab_E);
			_beamGfx.MuzzleFlash = gameObject;
			gameObject = BuildEffectObject((!_useEnemyEffects) ? _beamEffects.MuzzleFlashAttackPrefab : _beamEffects.MuzzleFlashAttackPrefab_E);
			_beamGfx.MuzzleFlashAttack = gameObject;
			// Any AutoDestructParticleSystem component is removed from both flash objects, which
			// remain held by _beamGfx.
			AutoDestructParticleSystem component = _beamGfx.MuzzleFlash.GetComponent<AutoDestructParticleSystem>();
			if (component != null)
			{
				UnityEngine.Object.Destroy(component);
			}
			component = _beamGfx.MuzzleFlashAttack.GetComponent<AutoDestructParticleSystem>();
			if (component != null)
			{
				UnityEngine.Object.Destroy(component);
			}
		}

		/// <summary>
		/// Feeds network aim data into the same fields that local auto-aim uses. Only the first
		/// shot sets _aimPointLerp directly, so later updates blend toward the new point.
		/// </summary>
		private void RemoteAimTarget(bool enabled, bool firstShot, Vector3 hitPoint)
		{
			_autoAimEnabled = enabled;
			_aimPoint = hitPoint;
			if (firstShot)
			{
				_aimPointLerp = _aimPoint;
			}
		}

		/// <summary>
		/// With auto-aim active, the local owner in live simulation aims straight at _aimPoint.
		/// Other views either snap to the tracked target's driving seat or blend toward _aimPoint;
		/// for example, at 60 fps the blend factor 32×(1/60) ≈ 0.53 closes about half the gap each
		/// frame. Without auto-aim the base aim is used and both aim points are reset to the
		/// default.
		/// </summary>
		internal override void AimWeapon(Vector3 defaultAimpoint, float deltaTime)
		{
			if (_autoAimEnabled)
			{
				if (_mountingMode == MountMode.Free)
				{
					if (_ownerId == _playerTeamsContainer.localPlayerId && WorldSwitching.GetGameState() == GameState.Simulation)
					{
						AimWeaponVerticalMount(_aimPoint);
					}
					else
					{
						if (_currentTargetId != 255)
						{
							Transform drivingSeat = _drivingSeatsContainer.GetDrivingSeat(TargetType.Player, _currentTargetId);
							_aimPointLerp = drivingSeat.position;
						}
						else
						{
							_aimPointLerp = Vector3.Lerp(_aimPointLerp, _aimPoint, 32f * Time.deltaTime);
						}
						AimWeaponVerticalMount(_aimPointLerp);
					}
				}
				else if (_mountingMode == MountMode.MountHorizontal)
				{
					if (_ownerId == _playerTeamsContainer.localPlayerId && WorldSwitching.GetGameState() == GameState.Simulation)
					{
						AimWeaponHorizontalMount(_aimPoint);
					}
					else
					{
						if (_currentTargetId != 255)
						{
							Transform drivingSeat2 = _drivingSeatsContainer.GetDrivingSeat(TargetType.Player, _currentTargetId);
							_aimPointLerp = drivingSeat2.position;
						}
						else
						{
							_aimPointLerp = Vector3.Lerp(_aimPointLerp, _aimPoint, 32f * Time.deltaTime);
						}
						AimWeaponHorizontalMount(_aimPointLerp);
					}
				}
				UpdateWeaponAim(deltaTime);
				// The firing direction comes from the muzzle after the mount has rotated, and
				// FireWeapon's raycast uses it.
				_firingDirection = GetMuzzleForward();
				return;
			}
			base.AimWeapon(defaultAimpoint, deltaTime);
			_aimPoint = defaultAimpoint;
			_aimPointLerp = defaultAimpoint;
		}

		/// <summary>
		/// Broadcasts the beam state only in multiplayer. The command is built once and reused,
		/// with a new dependency injected before each Execute.
		/// </summary>
		private void SendEventToServer(Vector3 hitPosition, NanoBeamState state)
		{
			if (WorldSwitching.IsMultiplayer())
			{
				NanoBeamStateDependency dependency = new NanoBeamStateDependency(_ownerId, gridPos, _aimPoint, hitPosition, state.hitSomething, state.hitSelf, state.hitAlly, state.hitCube, state.firstShot, state.lastShot, state.targetType, _currentTarget != null, _currentTargetId, NetworkTime.FloatTime);
				if (_cachedStateCommand == null)
				{
					_cachedStateCommand = _commandFactory.Build<BroadcastNanoBeamStateClientCommand>();
				}
				_cachedStateCommand.Inject(dependency);
				_cachedStateCommand.Execute();
			}
		}

		/// <summary>
		/// Searches live players for the best allied heal target. Candidates are skipped if they
		/// are the owner, on another team, not healable, or have no driving seat. For each one, the
		/// closer of the driving seat and the centre of mass is used, and it must lie inside the
		/// squared range. Returns whether a target is held; between searches the previous result is
		/// reused.
		/// </summary>
		private bool FindClosestMachine(bool forceCheck)
		{
			if (_lastTargetCheck > 10 || forceCheck)
			{
				Vector3 muzzlePosition = GetMuzzlePosition();
				FasterList<int> livePlayersByTypeInt = _livePlayersContainer.GetLivePlayersByTypeInt(0);
				int[] array = livePlayersByTypeInt.ToArrayFast();
				int count = livePlayersByTypeInt.Count;
				float num = float.PositiveInfinity;
				_currentTarget = null;
				_currentTargetId = 255;
				// Distances are compared squared to avoid square roots; range 33 gives a limit of
				// 1089.
				float num2 = _currentRange * _currentRange;
				for (int i = 0; i < count; i++)
				{
					int num3 = array[i];
					if (num3 == _ownerId || !_playerTeamsContainer.ArePlayersOnTheSameTeam(TargetType.Player, _ownerId, num3) || !_healingPropagator.PlayerCanBeHealed(TargetType.Player, num3))
					{
						continue;
					}
					int activeMachineId = _altMachineContainer.GetActiveMachineId(TargetType.Player, num3);
					int combinedKeyPlayer = LookupKey.GetCombinedKeyPlayer(num3, activeMachineId);
					Transform drivingSeatLookupKey = _drivingSeatsContainer.GetDrivingSeatLookupKey(combinedKeyPlayer);
					if (!(drivingSeatLookupKey != null))
					{
						continue;
					}
					Vector3 position = drivingSeatLookupKey.position;
					Vector3 vector = position - muzzlePosition;
					float sqrMagnitude = vector.sqrMagnitude;
					Vector3 worldCenterOfMass = _rigidbodyDataContainer.GetRigidBodyDataLookupKey(combinedKeyPlayer).worldCenterOfMass;
					Vector3 vector2 = worldCenterOfMass - muzzlePosition;
					float sqrMagnitude2 = vector2.sqrMagnitude;
					if (sqrMagnitude2 < sqrMagnitude)
					{
						sqrMagnitude = sqrMagnitude2;
						vector = vector2;
					}
					if (!(sqrMagnitude < num2))
					{
						continue;
					}
					// The angle is measured from the weapon's downward axis. Targets within 45
					// degrees of it are never chosen, and targets between 45 and 70 degrees count
					// as five times farther, since Clamp01(2) is 1 and 1×5 is 5.
					float num4 = Vector3.Angle(-base.transform.up, vector);
					if ((double)num4 < 70.0)
					{
						sqrMagnitude *= Mathf.Clamp01(Mathf.RoundToInt(2f)) * 5f;
					}
					if ((double)num4 >= 45.0 && sqrMagnitude < num)
					{
						num = sqrMagnitude;
						_currentTarget = drivingSeatLookupKey;
						_currentTargetId = num3;
					}
				}
				_lastTargetCheck = 0;
			}
			else
			{
				_lastTargetCheck++;
			}
			return _currentTarget != null;
		}

		/// <summary>
		/// Does nothing; firing goes through the three-argument overload below.
		/// </summary>
		protected override void FireWeapon()
		{
		}

		/// <summary>
		/// Flushes the accumulated contact time into damage and heal results, then sends a separate
		/// command for each group that has results: players together with heals, team bases, and
		/// fusion towers. While the weaponry status says the owner cannot fire, it returns early
		/// and the timing tables keep their totals for a later flush.
		/// </summary>
		private bool ComputeHits(bool lastShot)
		{
			bool result = false;
			// Cleared on every call, so each flush starts with an empty destroyed-cube result.
			_destroyedCubes.Clear();
			if (!ActiveFromWeaponryStatus)
			{
				return false;
			}
			List<HitCubeInfo> healedCubes = new List<HitCubeInfo>();
			ComputeDamage(ref _destroyedCubes);
			ComputeHeal(ref healedCubes);
			// Heals always travel with the player damage command, even when no player cube was
			// destroyed.
			if ((_destroyedCubes.ContainsKey(TargetType.Player) && _destroyedCubes[TargetType.Player].Count > 0) || healedCubes.Count > 0)
			{
				// Each command carries the _lastHitInfo snapshot from the most recent hit,
				// together with that target type's destroyed-cube list.
				BeamFireDependency dependency = new BeamFireDependency(_lastHitInfo.launchPosition, _lastHitInfo.hitPosition, _lastHitInfo.cube.gridPos, _lastHitInfo.hitPlayer, _lastHitInfo.isHealed, lastShot, _lastHitInfo.hitEffectOffset, _ownerId, gridPos, _destroyedCubes[TargetType.Player], healedCubes, _lastHitInfo.timestamp);
				_commandFactory.Execute<NanoBeamFireCommand>(delegate(NanoBeamFireCommand cmd)
				{
					cmd.Inject(dependency);
				});
				result = true;
			}
			if (_destroyedCubes.ContainsKey(TargetType.TeamBase) && _destroyedCubes[TargetType.TeamBase].Count > 0)
			{
				BeamFireDependency dependency2 = new BeamFireDependency(_lastHitInfo.launchPosition, _lastHitInfo.hitPosition, _lastHitInfo.cube.gridPos, _lastHitInfo.hitPlayer, _lastHitInfo.isHealed, lastShot, _lastHitInfo.hitEffectOffset, _ownerId, gridPos, _destroyedCubes[TargetType.TeamBase], healedCubes, _lastHitInfo.timestamp);
				_commandFactory.Execute<NanoBeamFireAtTeamBaseClientCommand>(delegate(NanoBeamFireAtTeamBaseClientCommand cmd)
				{
					cmd.Inject(dependency2);
				});
				result = true;
			}
			if (_destroyedCubes.ContainsKey(TargetType.FusionTower) && _destroyedCubes[TargetType.FusionTower].Count > 0)
			{
				BeamFireDependency dependency3 = new BeamFireDependency(_lastHitInfo.launchPosition, _lastHitInfo.hitPosition, _lastHitInfo.cube.gridPos, _lastHitInfo.hitPlayer, _lastHitInfo.isHealed, lastShot, _lastHitInfo.hitEffectOffset, _ownerId, gridPos, _destroyedCubes[TargetType.FusionTower], healedCubes, _lastHitInfo.timestamp);
				_commandFactory.Execute<NanoBeamFireAtFusionTowerClientCommand>(delegate(NanoBeamFireAtFusionTowerClientCommand cmd)
				{
					cmd.Inject(dependency3);
				});
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Walks every TargetType value and processes only types that already have a timing table.
		/// Each type's table is emptied after processing, so each contact second is applied once.
		/// </summary>
		private void ComputeDamage(ref Dictionary<TargetType, List<HitCubeInfo>> destroyedCubes)
		{
			Array values = Enum.GetValues(typeof(TargetType));
			foreach (int item in values)
			{
				if (_cubesDamagedTiming.ContainsKey((TargetType)item))
				{
					ComputeDamageForTargetType(_cubesDamagedTiming[(TargetType)item], (TargetType)item, ref destroyedCubes);
					_cubesDamagedTiming[(TargetType)item].Clear();
				}
			}
		}

		/// <summary>
		/// Same walk as ComputeDamage, but all types feed one shared healedCubes list.
		/// </summary>
		private void ComputeHeal(ref List<HitCubeInfo> healedCubes)
		{
			Array values = Enum.GetValues(typeof(TargetType));
			foreach (int item in values)
			{
				if (_cubesHealedTiming.ContainsKey((TargetType)item))
				{
					ComputeHealForTargetType(_cubesHealedTiming[(TargetType)item], ref healedCubes);
					_cubesHealedTiming[(TargetType)item].Clear();
				}
			}
		}

		/// <summary>
		/// For each living target, converts per-cube contact seconds into proposed damage, which
		/// the propagator spreads to the chassis and neighbouring cubes. Only targets whose
		/// destruction group is not empty add hit info. A result list is created for the type even
		/// if nothing is destroyed.
		/// </summary>
		private void ComputeDamageForTargetType(Dictionary<int, MachineHitInfo> cubesDamagedTimings, TargetType targetType, ref Dictionary<TargetType, List<HitCubeInfo>> destroyedCubes)
		{
			int playerTeam = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);
			destroyedCubes[targetType] = new List<HitCubeInfo>();
			foreach (int key in cubesDamagedTimings.Keys)
			{
				if (_livePlayersContainer.IsPlayerDead(targetType, key))
				{
					continue;
				}
				// Owner multiplier made from modifiers 114000 and 110000, multiplied together.
				float num = modifiers.GetModifierValue(_ownerId, 114000) * modifiers.GetModifierValue(_ownerId, 110000);
				float num2;
				if (targetType == TargetType.Player)
				{
					// Only players use modifier 100000 as a divisor, with a floor of 0.01 so it
					// can never be zero; other target types use 1.
					num2 = Mathf.Max(modifiers.GetModifierValue(key, 100000), 0.01f);
				}
				else
				{
					num2 = 1f;
				}
				Dictionary<InstantiatedCube, int> dictionary = new Dictionary<InstantiatedCube, int>();
				Dictionary<InstantiatedCube, float> deltaTime = cubesDamagedTimings[key].deltaTime;
				IMachineMap machineMap = cubesDamagedTimings[key].machineMap;
				Rigidbody rigidBody = cubesDamagedTimings[key].rigidBody;
				foreach (KeyValuePair<InstantiatedCube, float> item in deltaTime)
				{
					float time = item.Value / num2;
					// Contact time is divided by the target factor and multiplied by the rate and
					// the owner factor, then rounded down and clamped to 0..3245. For example, 121
					// per second × 0.15 s × 1 = 18.15, which gives 18.
					int damage = Mathf.Clamp(Mathf.FloorToInt(_damagePerSecond * time * num), 0, 3245);
					// Protonium scaling is halved and multiplied by the team protonivity for this
					// target type before it is passed in.
					_damagePropagator.ComputeProposedDamage(key, item.Key, damage, weaponStats.DamageRatioPassedToChasis, weaponStats.DamageRatioConducted, 1f, weaponStats.ProtoniumDamageScale * 0.5f * _gameStats.GetProtonivityForTeam(targetType, playerTeam), machineMap, ref dictionary, targetType);
				}
				DestructionGroup destructionGroup = _damagePropagator.GenerateDestructionGroup(dictionary, rigidBody, key, targetType);
				if (destructionGroup.cubes.Count <= 0)
				{
					continue;
				}
				List<HitCubeInfo> hitCubePositions = destroyedCubes[targetType];
				_damagePropagator.GenerateDestructionGroupHitInfo(key, destructionGroup, ref hitCubePositions, machineMap);
			}
		}

		/// <summary>
		/// Same pattern as the damage pass, but for living allied players, with an extra bonus
		/// after a recent miss and a per-target critical multiplier.
		/// </summary>
		private void ComputeHealForTargetType(Dictionary<int, MachineHitInfo> cubesHealedTimingPlayers, ref List<HitCubeInfo> healedCubes)
		{
			foreach (int key in cubesHealedTimingPlayers.Keys)
			{
				if (!_livePlayersContainer.IsPlayerAlive(TargetType.Player, key))
				{
					continue;
				}
				// Owner modifier 114001 is multiplied by the target's modifier 114100.
				float num = modifiers.GetModifierValue(_ownerId, 114001) * modifiers.GetModifierValue(key, 114100);
				float num2 = 1f;
				if (_missingTime > float.Epsilon)
				{
					// The miss bonus grows linearly up to 7.5% at 0.5 s: 0.25 s of missing gives
					// 1.0375. Only the first target processed in a flush receives it, because the
					// time is cleared here.
					num2 = 1f + Mathf.Clamp01(_missingTime / 0.5f) * 0.075f;
					_missingTime = 0f;
				}
				float multiplier = _critHealContainer.GetMultiplier(key);
				Dictionary<InstantiatedCube, int> dictionary = new Dictionary<InstantiatedCube, int>();
				Dictionary<InstantiatedCube, float> deltaTime = cubesHealedTimingPlayers[key].deltaTime;
				foreach (KeyValuePair<InstantiatedCube, float> item in deltaTime)
				{
					float time = item.Value;
					// For example, 75 per second × 0.15 s × 1 × 1 = 11.25, which gives 11. The cap
					// of 4667 is scaled by the same critical and bonus factors.
					int healing = Mathf.Clamp(Mathf.FloorToInt(_healPerSecond * time * multiplier * num2), 0, Mathf.FloorToInt(4667f * multiplier * num2));
					_healingPropagator.ComputeProposedHeal(TargetType.Player, key, item.Key, healing, ref dictionary, _autoAimEnabled);
				}
				DestructionGroup destructionGroup = _healingPropagator.GenerateHealingGroup(key, dictionary);
				if (destructionGroup.cubes.Count > 0)
				{
					_healingPropagator.GenerateHealingGroupHitInfo(key, destructionGroup, ref healedCubes);
				}
			}
		}

		/// <summary>
		/// Each tick advances by the fixed step, not by the real frame time.
		/// </summary>
		private void ComputeDelta()
		{
			_dT = TimeC.fixedDeltaTime;
		}

		/// <summary>
		/// Updates the timers and auto-aim for one tick. The first shot zeroes the timers and marks
		/// the beam as firing, later shots add _dT to both timers, and the last shot clears the
		/// firing flag.
		/// </summary>
		private void SetState(bool firstShot, bool lastShot, bool autoAim)
		{
			ComputeDelta();
			if (firstShot)
			{
				_timer = 0f;
				_stateTimer = 0f;
				_timeStartedFiring = TimeC.timeSinceLevelLoad;
				isFiring = true;
			}
			else
			{
				_timer += _dT;
				_stateTimer += _dT;
			}
			if (lastShot)
			{
				isFiring = false;
			}
			if (autoAim)
			{
				if (lastShot)
				{
					_autoAimEnabled = false;
				}
				else
				{
					// A search is forced on the first shot; otherwise FindClosestMachine may reuse
					// its last result.
					_autoAimEnabled = FindClosestMachine(firstShot);
					if (_currentTarget != null)
					{
						// Aims slightly below the target's reference point, 0.075 units along its
						// down axis.
						_aimPoint = _currentTarget.position - _currentTarget.up * 0.075f;
					}
				}
			}
			else
			{
				// With auto-aim off, the tracked target is dropped so remote views stop snapping
				// to it.
				_autoAimEnabled = false;
				_currentTargetId = 255;
			}
		}

		public override void WeaponUpdate(float deltaTime)
		{
			base.WeaponUpdate(deltaTime);
			if (isFiring)
			{
				// While firing, the mount keeps tracking through a larger distance value, 240
				// instead of 90.
				stopRotationDistance = 240f;
			}
			else
			{
				stopRotationDistance = 90f;
			}
		}

		/// <summary>
		/// Redraws a beam controlled from the network, or one in replay, on each tick until a
		/// last-shot state arrives, using the distance to the last reported hit point.
		/// </summary>
		internal void NanoUpdateTick()
		{
			if ((_isRemote || WorldSwitching.GetGameState() == GameState.SimulationReplay) && !_remote_state.lastShot)
			{
				float distance = Vector3.Distance(GetMuzzlePosition(), _remote_lastHitPoint);
				PerformFireEffect(_remote_state, Vector3.up, distance, null);
			}
		}

		/// <summary>
		/// One local fire tick: update state, raycast, record the hit cube's contact time, decide
		/// whether to flush hits and whether to broadcast state, then draw the beam. firstShot and
		/// lastShot drive the starting and stopping branches.
		/// </summary>
		internal void FireWeapon(bool firstShot, bool lastShot, bool autoAim)
		{
			SetState(firstShot, lastShot, autoAim);
			NanoBeamState beamState = new NanoBeamState();
			beamState.firstShot = firstShot;
			beamState.lastShot = lastShot;
			WeaponRaycastUtility.Ray ray = new WeaponRaycastUtility.Ray();
			ray.startPosition = GetMuzzlePosition();
			ray.direction = _firingDirection;
			ray.range = _currentRange;
			WeaponRaycastUtility.HitResult hitResult = new WeaponRaycastUtility.HitResult();
			CalculateHits(ray, ref hitResult, beamState);
			float num = Vector3.Distance(hitResult.hitPoint, ray.startPosition);
			if (!beamState.hitSomething)
			{
				// On a miss the beam length comes from the weapon raycast's target point, capped
				// at the current range.
				num = Vector3.Distance(ray.startPosition, _weaponRaycast.targetPoint);
				if (num > _currentRange)
				{
					num = _currentRange;
				}
			}
			InstantiatedCube instantiatedCube = null;
			Vector3 zero = Vector3.zero;
			// Counts as a miss only in the middle of a beam, with auto-aim off and no cube hit;
			// this drives the heal bonus.
			bool flag = !beamState.hitCube && !_autoAimEnabled && !firstShot && !lastShot;
			if (beamState.hitCube && !beamState.hitSelf)
			{
				IMachineMap machineMap = _machineManager.GetMachineMap(hitResult.targetType, hitResult.hitTargetId);
				instantiatedCube = MachineUtility.GetCubeAtGridPosition(hitResult.gridHit.hitGridPos, machineMap);
				Rigidbody rigidBodyData = _rigidbodyDataContainer.GetRigidBodyData(hitResult.targetType, hitResult.hitTargetId);
				if (LayerToTargetType.IsTargetDestructible(hitResult.targetType))
				{
					zero = GridScaleUtility.GetCubeWorldPosition(instantiatedCube.gridPos, _rigidbodyDataContainer.GetRigidBodyData(hitResult.targetType, hitResult.hitTargetId), hitResult.targetType);
					// Allied hits become heal hits only if the ally can be healed; hitSomething is
					// cleared for them.
					if (beamState.hitAlly)
					{
						beamState.hitCube = _healingPropagator.PlayerCanBeHealed(hitResult.targetType, hitResult.hitTargetId);
						beamState.hitSomething = false;
					}
					// Hits on the shooter's own base are neither damage nor heal.
					if (hitResult.hitOwnBase)
					{
						beamState.hitCube = false;
						beamState.hitSomething = false;
					}
				}
				// Both tables for this target type are created on first contact, so the lookups
				// below cannot miss.
				if (!_cubesDamagedTiming.ContainsKey(hitResult.targetType))
				{
					_cubesDamagedTiming.Add(hitResult.targetType, new Dictionary<int, MachineHitInfo>());
				}
				if (!_cubesHealedTiming.ContainsKey(hitResult.targetType))
				{
					_cubesHealedTiming.Add(hitResult.targetType, new Dictionary<int, MachineHitInfo>());
				}
				Dictionary<int, MachineHitInfo> dictionary = _cubesDamagedTiming[hitResult.targetType];
				Dictionary<int, MachineHitInfo> dictionary2 = _cubesHealedTiming[hitResult.targetType];
				if (beamState.hitCube)
				{
					if (!beamState.hitAlly)
					{
						if (!dictionary.ContainsKey(hitResult.hitTargetId))
						{
							dictionary.Add(hitResult.hitTargetId, new MachineHitInfo
							{
								machineMap = machineMap,
								rigidBody = rigidBodyData
							});
						}
						// The first shot registers the target but adds no contact time, so the
						// flush counts only later ticks.
						if (!firstShot)
						{
							SaveCubeInfo(dictionary[hitResult.hitTargetId], instantiatedCube);
						}
					}
					else
					{
						if (!dictionary2.ContainsKey(hitResult.hitTargetId))
						{
							dictionary2.Add(hitResult.hitTargetId, new MachineHitInfo
							{
								machineMap = machineMap,
								rigidBody = rigidBodyData
							});
						}
						if (!firstShot)
						{
							SaveCubeInfo(dictionary2[hitResult.hitTargetId], instantiatedCube);
						}
					}
				}
				// Snapshot of the latest hit, used by ComputeHits when building commands;
				// _hasHealed mirrors whether it was a heal.
				_lastHitInfo.cube = instantiatedCube;
				_lastHitInfo.hitEffectOffset = hitResult.hitPoint - zero;
				_lastHitInfo.hitPosition = hitResult.hitPoint;
				_lastHitInfo.launchPosition = ray.startPosition;
				_lastHitInfo.isHealed = beamState.hitAlly;
				_lastHitInfo.hitPlayer = hitResult.hitTargetId;
				_lastHitInfo.targetType = hitResult.targetType;
				_lastHitInfo.timestamp = NetworkTime.FloatTime;
				_hasHealed = _lastHitInfo.isHealed;
			}
			if (firstShot)
			{
				SendEventToServer(hitResult.hitPoint, beamState);
			}
			else if (lastShot)
			{
				// The last shot flushes whatever time is left, broadcasts the final state, and
				// zeroes both timers.
				ComputeHits(true);
				SendEventToServer(hitResult.hitPoint, beamState);
				_timer = 0f;
				_stateTimer = 0f;
			}
			else if (_timer > _timerInterval)
			{
				ComputeHits(false);
				// The interval is subtracted instead of zeroing the timer so the remainder carries
				// over: 0.21 with an interval of 0.2 leaves 0.01.
				_timer -= _timerInterval;
				_timerInterval = UnityEngine.Random.Range(0.125f, 0.166f);
				if (!flag)
				{
					// A flush on a tick that is not a miss also discards the accumulated miss
					// time.
					_missingTime = 0f;
				}
			}
			// Broadcasts state on a fixed cadence that is separate from the damage flushes,
			// keeping the remainder the same way.
			if (_stateTimer > 0.1333f)
			{
				SendEventToServer(hitResult.hitPoint, beamState);
				_stateTimer -= 0.1333f;
			}
			if (flag)
			{
				// Miss time uses the frame delta, while contact time uses the fixed step.
				_missingTime += TimeC.deltaTime;
			}
			PerformFireEffect(beamState, hitResult.normal, num, instantiatedCube);
			BaseFireWeapon(_ownerId);
		}

		/// <summary>
		/// Places the beam end at muzzle + forward × distance and starts, stops or updates the
		/// visuals according to the shot flags. It also records whether a cube other than the
		/// shooter was hit this frame.
		/// </summary>
		private void PerformFireEffect(NanoBeamState beamState, Vector3 hitNormal, float distance, InstantiatedCube hitCubeInstance)
		{
			Vector3 muzzlePosition = GetMuzzlePosition();
			Vector3 location = muzzlePosition + _VerticalTransform.forward * distance;
			hitLastFrame = hitCubeInstance != null && beamState.hitCube && !beamState.hitSelf;
			lastFrameHitCube = hitCubeInstance;
			if (beamState.firstShot)
			{
				_beamGfx.StartBeam(location, distance, beamState, hitNormal);
			}
			else if (beamState.lastShot)
			{
				_beamGfx.StopBeam();
			}
			else
			{
				_beamGfx.UpdateBeam(location, distance, beamState, hitNormal, _VerticalTransform.forward);
			}
		}

		/// <summary>
		/// Resets the hit flags, then casts with the shooter's id and occupied cells so the
		/// shooter's own cells are ignored. hitCube and hitAlly are set only for destructible
		/// target types.
		/// </summary>
		private void CalculateHits(WeaponRaycastUtility.Ray ray, ref WeaponRaycastUtility.HitResult hitResult, NanoBeamState beamState)
		{
			beamState.hitSomething = false;
			beamState.hitAlly = false;
			beamState.hitCube = false;
			beamState.targetType = TargetType.Environment;
			WeaponRaycastUtility.Parameters parameters = new WeaponRaycastUtility.Parameters();
			parameters.machineRootContainer = _machineRootContainer;
			parameters.playerTeamsContainer = _playerTeamsContainer;
			parameters.machineManager = _machineManager;
			// Uses the enemy shield tag when _isEnemyTeam is false, and the ally tag otherwise.
			parameters.fusionShieldTag = ((!_isEnemyTeam) ? WeaponRaycastUtility.ENEMY_FUSION_SHIELD_TAG : WeaponRaycastUtility.ALLY_FUSION_SHIELD_TAG);
			parameters.shooterId = _ownerId;
			parameters.ignoredSelfCells = occupiedCells;
			WeaponRaycastUtility.Parameters parameters2 = parameters;
			if (WeaponRaycastUtility.RaycastWeaponHit(ray, parameters2, ref hitResult))
			{
				beamState.hitSomething = true;
				beamState.targetType = hitResult.targetType;
				if (LayerToTargetType.IsTargetDestructible(hitResult.targetType))
				{
					beamState.hitCube = true;
					beamState.hitAlly = hitResult.hitAlly;
				}
				beamState.hitSelf = hitResult.hitSelf;
			}
		}

		/// <summary>
		/// Adds this tick's fixed step to the cube's running total, creating the entry on first
		/// contact.
		/// </summary>
		private void SaveCubeInfo(MachineHitInfo thisTargetHit, InstantiatedCube hitCubeInstance)
		{
			if (thisTargetHit.deltaTime.ContainsKey(hitCubeInstance))
			{
				thisTargetHit.deltaTime[hitCubeInstance] += _dT;
			}
			else
			{
				thisTargetHit.deltaTime.Add(hitCubeInstance, _dT);
			}
		}

		/// <summary>
		/// Unsubscribes, hides the beam, and drops all pending timing data and targeting, so
		/// contact time from before the disable is never flushed.
		/// </summary>
		internal override void OnDisable()
		{
			if (_isInitialized)
			{
				_remoteWeaponFire.OnNanoBeamFired -= HandleOnNanoBeamFired;
				if (_beamGfx != null)
				{
					_beamGfx.Deactivate();
				}
				isFiring = false;
				_cubesDamagedTiming.Clear();
				_cubesHealedTiming.Clear();
				_currentTarget = null;
				_currentTargetId = 255;
				_autoAimEnabled = false;
				if (_isRemote)
				{
					// Only a network-driven beam clears its received state, so NanoUpdateTick
					// stops drawing it.
					_remote_state = NanoBeamState.EmptyState;
				}
				base.OnDisable();
			}
		}

		/// <summary>
		/// The first roll spans 0.1 to 0.75 seconds; later rolls span 0.5 to 1.
		/// </summary>
		private void UpdateEpHitTimer(bool isInitial = false)
		{
			if (isInitial)
			{
				_nextEpHitEffectTimer = UnityEngine.Random.Range(0.1f, 0.75f);
			}
			else
			{
				_nextEpHitEffectTimer = UnityEngine.Random.Range(0.5f, 1f);
			}
		}

		/// <summary>
		/// Does nothing unless LobbyClientUnity.isHalloweenBattle is set. In that case the beam,
		/// flash and impact prefabs are replaced with assets from the "halloween_content" bundle,
		/// and the protonium hit reuses the attack impact prefabs.
		/// </summary>
		protected override void FixEffects()
		{
			if (!LobbyClientUnity.isHalloweenBattle)
			{
				return;
			}
			_beamEffects.MuzzleFlashPrefab = AssetBundleContainer.LoadGameObject("Nano_Laser_flash_L10_GRN", "halloween_content");
			_beamEffects.MuzzleFlashPrefab_E = AssetBundleContainer.LoadGameObject("Nano_Laser_flash_L10_ORNG", "halloween_content");
			_beamEffects.MuzzleFlashAttackPrefab = AssetBundleContainer.LoadGameObject("Nano_Muzzle_flash_L10_GRN", "halloween_content");
			_beamEffects.MuzzleFlashAttackPrefab_E = AssetBundleContainer.LoadGameObject("Nano_Muzzle_flash_L10_ORNG", "halloween_content");
			_beamEffects.BeamPrefab = AssetBundleContainer.LoadGameObject("Nano_Beam_L10_GRN", "halloween_content");
			_beamEffects.BeamPrefab_E = AssetBundleContainer.LoadGameObject("Nano_Beam_L10_ORNG", "halloween_content");
			_beamEffects.SuccessfulImpactPrefab = AssetBundleContainer.LoadGameObject("Nano_Attack_Hit_L10_GRN", "halloween_content");
			_beamEffects.SuccessfulImpactPrefab_E = AssetBundleContainer.LoadGameObject("Nano_Attack_Hit_L10_ORNG", "halloween_content");
			_weaponHitEffects.protoniumHitPrefab = _beamEffects.SuccessfulImpactPrefab;
			_weaponHitEffects.protoniumHitPrefab_E = _beamEffects.SuccessfulImpactPrefab_E;
			_beamEffects.SuccessfulHealPrefab = AssetBundleContainer.LoadGameObject("Nano_Heal_Hit_L10_GRN", "halloween_content");
			_beamEffects.SuccessfulHealPrefab_E = AssetBundleContainer.LoadGameObject("Nano_Heal_Hit_L10_ORNG", "halloween_content");
			_weaponHitEffects.fusionShieldHitPrefab = AssetBundleContainer.LoadGameObject("FusionShield_Impact_Nano_GRN", "halloween_content");
			_weaponHitEffects.fusionShieldHitPrefab_E = AssetBundleContainer.LoadGameObject("FusionShield_Impact_Nano_ORNG", "halloween_content");
		}

		/// <summary>
		/// Chooses the shield-hit effect according to the enemy flag. In the special battle mode it
		/// loads a different pair from another bundle.
		/// </summary>
		public void OnMachineRecoloured(bool isEnemy, int colourTeamId)
		{
			if (isEnemy)
			{
				_hitEpEffect = AssetBundleContainer.LoadGameObject("ShieldHitNano_E", "eff");
			}
			else
			{
				_hitEpEffect = AssetBundleContainer.LoadGameObject("ShieldHitNano", "eff");
			}
			if (LobbyClientUnity.isHalloweenBattle)
			{
				if (isEnemy)
				{
					_hitEpEffect = AssetBundleContainer.LoadGameObject("ShieldHitNano_GRN", "halloween_content");
				}
				else
				{
					_hitEpEffect = AssetBundleContainer.LoadGameObject("ShieldHitNano_ORNG", "halloween_content");
				}
			}
		}

		/// <summary>
		/// Pending contact for one target: its machine map, its rigidbody, and seconds of beam time
		/// per cube.
		/// </summary>
		private class MachineHitInfo
		{
			public IMachineMap machineMap;

			public Rigidbody rigidBody;

			public Dictionary<InstantiatedCube, float> deltaTime = new Dictionary<InstantiatedCube, float>();
		}

		/// <summary>
		/// Data copied from the latest hit and sent in each BeamFireDependency.
		/// </summary>
		private class LastHitInfo
		{
			public Vector3 launchPosition;

			public Vector3 hitPosition;

			public Vector3 hitEffectOffset;

			public bool isHealed;

			public InstantiatedCube cube;

			public int hitPlayer;

			public TargetType targetType;

			public float timestamp;
		}
	}
}
