/*
 * Client-side simulation helpers. A rotor manager turns movement input into a power level that it
 * pushes to rotor graphics and audio each tick. It also sorts registered rotors into hover and
 * propulsion groups by the direction they face, and combines paired player modifiers into speed
 * and ceiling factors. The remaining classes are commands and a bonus manager: each takes its data
 * from a constructor, a property or an `Inject<T>` call, checks a few game conditions, then
 * forwards to injected managers or sends a network event to the server. The bonus manager sends at
 * most one first-detection and one first-spot request per player until that player's entries are
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomClasses;
using Framework.Tick;
using NetworkEvents;
using Riptide;
using Svelto.Command;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;
using Utility;

namespace Simulation
{
	/// <summary>
	/// Base rotor controller. `Tick` does input, power, graphics and audio in that order.
	/// `PhysicsTick`, `UpdateCacheValues` and `NumberRotorsChanged` are empty here and are meant to
	/// be overridden. `_inputWrapper` must be assigned before ticking; otherwise `ReadInput` logs
	/// an error and the input flags keep their previous values.
	/// </summary>
	internal class RotorManager : ITickable, IPhysicallyTickable, IAssignOwner
	{
		public const float STOPPED = 0.01f;

		public const float SLOW = 0.1f;

		public const float MINIMUM_STEER_FORCE_DIST = 0.6f;

		protected readonly PlayerModifierContainer modifierContainer;

		/// <summary>
		/// The lists hold rotors that are currently registered. `UnregisterRotor` removes rotors
		/// from these lists only.
		/// </summary>
		protected List<CubeRotor> _hoverRotors = new List<CubeRotor>();

		protected List<CubeRotor> _propRotors = new List<CubeRotor>();

		/// <summary>
		/// The sets collect every rotor ever registered in each group. `UnregisterRotor` does not
		/// touch them, so they still hold rotors that have since been unregistered.
		/// </summary>
		protected HashSet<CubeRotor> _allHoverRotors = new HashSet<CubeRotor>();

		protected HashSet<CubeRotor> _allPropRotors = new HashSet<CubeRotor>();

		private readonly RotorGraphicsManager _rotorGraphics;

		private readonly RotorAudioManager _rotorAudio;

		protected Rigidbody _rb;

		protected IMachineControl _inputWrapper;

		public bool inputRise;

		public bool inputLower;

		public bool inputRight;

		public bool inputLeft;

		public bool inputForward;

		public bool inputBack;

		/// <summary>
		/// Share of movement axes in use this frame: 0, about 0.33, about 0.67 or about 1.
		/// </summary>
		private float _powerValue;

		/// <summary>
		/// Product of modifiers 120000 and 120005, never below 0.01, and 1 until a modifier event
		/// arrives. The ceiling value works the same way with 130000 and 130003.
		/// </summary>
		protected float speedModifierValue = 1f;

		protected float ceilingHeightModifierValue = 1f;

		private int _ownerId;

		/// <summary>
		/// Uses the first Rigidbody found on the machine board or its children. The graphics
		/// manager is given this manager so it can read its state.
		/// </summary>
		public RotorManager(GameObject machineBoard, CameraHelper cameraHelper, PlayerModifierContainer modifierContainer)
		{
			this.modifierContainer = modifierContainer;
			_rb = machineBoard.GetComponentInChildren<Rigidbody>();
			_rotorGraphics = new RotorGraphicsManager(this, _rb, cameraHelper);
			_rotorAudio = new RotorAudioManager(_rb);
		}

		/// <summary>
		/// `_ownerId` must be set here before any modifier callback runs, because the handlers use
		/// it to look up the partner modifier. Both speed ids share one handler, and both ceiling
		/// ids share another.
		/// </summary>
		public virtual void SetOwner(int ownerPlayerId, int machineId)
		{
			_ownerId = ownerPlayerId;
			modifierContainer.AddListener(ownerPlayerId, 120000, OnSpeedModifiersChanged);
			modifierContainer.AddListener(ownerPlayerId, 120005, OnSpeedModifiersChanged);
			modifierContainer.AddListener(ownerPlayerId, 130000, OnCeilingModifiersChanged);
			modifierContainer.AddListener(ownerPlayerId, 130003, OnCeilingModifiersChanged);
		}

		/// <summary>
		/// The changed modifier is multiplied by the stored value of its partner. For example, if
		/// 120000 becomes 1.2 while 120005 is 0.5, the result is 0.6. An id outside the pair leaves
		/// the value unchanged but still clamps it and refreshes caches.
		/// </summary>
		private void OnSpeedModifiersChanged(int modifierId, float value)
		{
			switch (modifierId)
			{
			case 120000:
				speedModifierValue = value * this.modifierContainer.GetModifierValue(_ownerId, 120005);
				break;
			case 120005:
				speedModifierValue = value * this.modifierContainer.GetModifierValue(_ownerId, 120000);
				break;
			}
			// The floor stops a zero product from reaching the graphics and caches. For example, 0
			// × 0.5 becomes 0.01.
			speedModifierValue = Mathf.Max(speedModifierValue, 0.01f);
			if (_rotorGraphics != null)
			{
				_rotorGraphics.SetTopSpeedModifier(speedModifierValue);
			}
			UpdateCacheValues();
		}

		private void OnCeilingModifiersChanged(int modifierId, float value)
		{
			switch (modifierId)
			{
			case 130000:
				ceilingHeightModifierValue = value * this.modifierContainer.GetModifierValue(_ownerId, 130003);
				break;
			case 130003:
				ceilingHeightModifierValue = value * this.modifierContainer.GetModifierValue(_ownerId, 130000);
				break;
			}
			// Unlike speed, the ceiling value is not passed to graphics; it only triggers the
			// cache refresh.
			ceilingHeightModifierValue = Mathf.Max(ceilingHeightModifierValue, 0.01f);
			UpdateCacheValues();
		}

		/// <summary>
		/// Override to recompute values that depend on `speedModifierValue` or
		/// `ceilingHeightModifierValue`. It runs after every modifier change.
		/// </summary>
		protected virtual void UpdateCacheValues()
		{
		}

		/// <summary>
		/// A zero deltaTime skips the whole update, so graphics and audio are not ticked that
		/// frame. Power is assigned before their `Tick` calls so both use the current frame's
		/// value.
		/// </summary>
		public virtual void Tick(float deltaTime)
		{
			if (deltaTime != 0f)
			{
				ReadInput();
				CalculatePowerValue();
				_rotorGraphics.power = _powerValue;
				_rotorAudio.power = _powerValue;
				_rotorGraphics.Tick(deltaTime);
				_rotorAudio.Tick(deltaTime);
			}
		}

		public virtual void PhysicsTick(float deltaTime)
		{
		}

		/// <summary>
		/// Rotors facing Up or Down are hover rotors, and every other facing is propulsion. The
		/// initialised flag is cleared on each registration. Registering the same rotor twice
		/// without unregistering adds a second list entry, while the set keeps one.
		/// </summary>
		public void RegisterRotor(CubeRotor rotor)
		{
			rotor.rotorData.initialised = false;
			rotor.rotorData.hoveringRotor = rotor.rotorData.facingDirection == CubeFace.Up || rotor.rotorData.facingDirection == CubeFace.Down;
			if (rotor.rotorData.hoveringRotor)
			{
				_hoverRotors.Add(rotor);
				if (!_allHoverRotors.Contains(rotor))
				{
					_allHoverRotors.Add(rotor);
				}
			}
			else
			{
				_propRotors.Add(rotor);
				if (!_allPropRotors.Contains(rotor))
				{
					_allPropRotors.Add(rotor);
				}
			}
			_rotorGraphics.RegisterRotor(rotor);
			_rotorAudio.RegisterRotor(rotor);
			// Called after the lists are updated so overrides see the new rotor counts.
			NumberRotorsChanged();
		}

		public void UnregisterRotor(CubeRotor rotor)
		{
			// A rotor sits in only one list, but removing it from both avoids checking its facing.
			// `List.Remove` drops only the first occurrence.
			_hoverRotors.Remove(rotor);
			_propRotors.Remove(rotor);
			_rotorGraphics.UnregisterRotor(rotor);
			_rotorAudio.UnregisterRotor(rotor);
			NumberRotorsChanged();
		}

		protected virtual void NumberRotorsChanged()
		{
		}

		protected virtual void ReadInput()
		{
			if (_inputWrapper == null)
			{
				Utility.Console.LogError(new NullReferenceException(string.Format("Input wrapper not assigned in {0}", GetType())));
				return;
			}
			// Rise and lower are copied only when exactly one is held. Holding both or neither
			// clears both flags.
			if (_inputWrapper.moveUpwards != _inputWrapper.moveDown)
			{
				inputRise = _inputWrapper.moveUpwards;
				inputLower = _inputWrapper.moveDown;
			}
			else
			{
				inputRise = (inputLower = false);
			}
			// Axis values within ±0.01 count as no input in either direction.
			inputRight = _inputWrapper.horizontalAxis > 0.01f;
			inputLeft = _inputWrapper.horizontalAxis < -0.01f;
			inputForward = _inputWrapper.forwardAxis > 0.01f;
			inputBack = _inputWrapper.forwardAxis < -0.01f;
		}

		/// <summary>
		/// Each axis with exactly one direction active adds 1, then the total is scaled by about
		/// one third. For example, holding rise and forward with no strafe gives 2 × 0.333333 =
		/// 0.666666. Holding both left and right adds nothing.
		/// </summary>
		private void CalculatePowerValue()
		{
			_powerValue = 0f;
			if (inputRise != inputLower)
			{
				_powerValue += 1f;
			}
			if (inputRight != inputLeft)
			{
				_powerValue += 1f;
			}
			if (inputForward != inputBack)
			{
				_powerValue += 1f;
			}
			_powerValue *= 0.333333f;
		}
	}
	/// <summary>
	/// Receives a `RespawnTimeDependency` through `Inject`. A dependency of any other type becomes
	/// null through the `as` cast and makes `Execute` throw. `Execute` cures the owner's cubes,
	/// then schedules the respawn at the given network time.
	/// </summary>
	internal sealed class ScheduleRespawnProcessCommand : ICommand, IInjectableCommand
	{
		private RespawnTimeDependency _dependency;

		[Inject(true)]
		internal MachineSpawnDispatcher dispatcher { private get; set; }

		[Inject(true)]
		internal MachineRespawner respawner { private get; set; }

		[Inject(true)]
		internal PlayerTeamsContainer teamsContainer { private get; set; }

		public ICommand Inject<T>(T dependency)
		{
			_dependency = dependency as RespawnTimeDependency;
			return this;
		}

		public void Execute()
		{
			respawner.CurePlayerCubes(_dependency.owner);
			dispatcher.ScheduleRespawnAt(_dependency.owner, _dependency.networkTimeSpawn);
		}
	}
	/// <summary>
	/// Same flow, but takes the player from the network sender id. It schedules the respawn with a
	/// fixed 6.0 delay through `ScheduleRespawnIn` instead of at an absolute time.
	/// </summary>
	internal sealed class ScheduleRespawnProcessMockCommand : ICommand, IInjectableCommand
	{
		private NetworkEvents.NetworkDependency _dependency;

		[Inject(true)]
		internal MachineRespawner respawner { private get; set; }

		[Inject(true)]
		internal MachineSpawnDispatcher dispatcher { private get; set; }

		public ICommand Inject<T>(T dependency)
		{
			_dependency = dependency as NetworkEvents.NetworkDependency;
			return this;
		}

		public void Execute()
		{
			respawner.CurePlayerCubes(_dependency.senderId);
			dispatcher.ScheduleRespawnIn(_dependency.senderId, 6.0);
		}
	}
	/// <summary>
	/// The sets and event subscriptions are created only in `OnDependenciesInjected`, so
	/// `ResetAwardedBonuses` must not run before injection. Subscriptions are removed in
	/// `OnFrameworkDestroyed`.
	/// </summary>
	internal sealed class ScoutingBonusManager : IWaitForFrameworkDestruction, IInitialize
	{
		private HashSet<int> _detectedPlayerIds;

		private HashSet<int> _spottedPlayerIds;

		[Inject(true)]
		internal INetworkEventManagerClient eventManagerClient { private get; set; }

		[Inject(true)]
		internal CubeJammerManager cubeJammerManager { private get; set; }

		[Inject(true)]
		internal EnemyRadarMediator enemyRadarMediator { private get; set; }

		[Inject(true)]
		internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

		[Inject(true)]
		internal ISpotManager spotManager { private get; set; }

		public void OnFrameworkDestroyed()
		{
			enemyRadarMediator.OnRangeEnter -= HandleOnRangeEnter;
			spotManager.EnemySpotted -= HandleEnemySpotted;
		}

		public void OnDependenciesInjected()
		{
			_detectedPlayerIds = new HashSet<int>();
			_spottedPlayerIds = new HashSet<int>();
			enemyRadarMediator.OnRangeEnter += HandleOnRangeEnter;
			spotManager.EnemySpotted += HandleEnemySpotted;
		}

		/// <summary>
		/// Clears both kinds of bonus for the player, so the next detection or spot sends a new
		/// request.
		/// </summary>
		public void ResetAwardedBonuses(int playerId)
		{
			_detectedPlayerIds.Remove(playerId);
			_spottedPlayerIds.Remove(playerId);
		}

		private void HandleOnRangeEnter(int playerId, CubeEnemyRadar radar)
		{
			// A radar entry counts only when the target is not made invisible by a jammer and the
			// radar belongs to the local player.
			if (!cubeJammerManager.IsInvisible(playerId) && playerTeamsContainer.IsMe(radar.ownerId, TargetType.Player))
			{
				OnDetectedPlayer(playerId);
			}
		}

		private void HandleEnemySpotted(int playerId)
		{
			// A spot counts only when spotting is enabled and the target is not on the local team.
			if (LobbyClientUnity.spottingEnabled && !playerTeamsContainer.IsOnMyTeam(TargetType.Player, playerId))
			{
				OnSpottedPlayer(playerId);
			}
		}

		private void OnSpottedPlayer(int spottedPlayerId)
		{
			// `HashSet.Add` returns false for an id already present, so repeated spots of the same
			// player send nothing.
			if (_spottedPlayerIds.Add(spottedPlayerId))
			{
				SendFirstSpotBonusRequestToServer(spottedPlayerId);
			}
		}

		private void OnDetectedPlayer(int detectedPlayerId)
		{
			if (_detectedPlayerIds.Add(detectedPlayerId))
			{
				SendRadarFirstDetectionCommandToServer(detectedPlayerId);
			}
		}

		private void SendFirstSpotBonusRequestToServer(int spottedPlayerId)
		{
			if (LobbyClientUnity.spottingEnabled)
			{
				RadarDetectionDependency data = new RadarDetectionDependency(spottedPlayerId);
				eventManagerClient.SendEventToServer(NetworkEvent.RequestFirstSpotting, data);
			}
		}

		private void SendRadarFirstDetectionCommandToServer(int detectedPlayerId)
		{
			RadarDetectionDependency data = new RadarDetectionDependency(detectedPlayerId);
			eventManagerClient.SendEventToServer(NetworkEvent.RequestFirstRadarDetection, data);
		}
	}
	/// <summary>
	/// Built with one player id. `playExplosion` and `playCubeDestructionParticles` can be changed
	/// before `Execute`. Nothing happens while the framework is closing, and quality level 1 or
	/// lower turns off the cube particles.
	/// </summary>
	internal class SelfDestructClientCommand : ICommand
	{
		private int _playerId = -1;

		internal bool playExplosion = true;

		internal bool playCubeDestructionParticles = true;

		[Inject(true)]
		internal LivePlayersContainer livePlayersContainer { private get; set; }

		[Inject(true)]
		internal MachineRootContainer machineRootContainer { private get; set; }

		[Inject(true)]
		internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }

		[Inject(true)]
		internal MachineClusterContainer machineClusterContainer { private get; set; }

		[Inject(true)]
		internal NetworkMachineManager networkMachineManager { private get; set; }

		[Inject(true)]
		internal CustomClasses.Simulation.MachinesContainer machineContainer { private get; set; }

		[Inject(true)]
		internal DestructionManager destructionManager { private get; set; }

		[Inject(true)]
		internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

		[Inject(true)]
		internal CameraHelper cameraUtility { private get; set; }

		[Inject(true)]
		internal IMachineTeleportAudio machineAudio { private get; set; }

		public SelfDestructClientCommand(int playerId)
		{
			_playerId = playerId;
		}

		public void Execute()
		{
			if (FrameworkInfo.isClosing)
			{
				return;
			}
			if (QualitySettingsUtility.qualityLevel <= 1)
			{
				playCubeDestructionParticles = false;
			}
			PerformVisualDestruction(_playerId);
		}

		/// <summary>
		/// The world center of mass and rotation are read before the board is disabled and written
		/// back afterwards. The rigidbody's position is set to that center of mass, not to its
		/// earlier position.
		/// </summary>
		private void PerformVisualDestruction(int playerId)
		{
			Utility.Console.Log(string.Format("{0}:PerformVisualDestruction. alive: {1}", GetType(), livePlayersContainer.IsPlayerAlive(TargetType.Player, _playerId)));
			int activeMachineId = machineContainer.GetActiveMachineId(TargetType.Player, playerId);
			Rigidbody rigidBodyData = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, playerId);
			Transform transform = machineRootContainer.GetMachineRoot(TargetType.Player, playerId, activeMachineId).transform;
			Transform transform2 = GameUtility.GetMachineBoard(transform).transform;
			Vector3 worldCenterOfMass = rigidBodyData.worldCenterOfMass;
			Quaternion rotation = rigidBodyData.rotation;
			float distanceFromMachine = cameraUtility.GetDistanceFromMachine(rigidBodyData);
			// The explosion plays only within 300 units of the camera. The two flags are true
			// below 150 and below 100; at a distance of 120 they are true and false. The sound
			// plays only if an effect object was returned.
			if (playExplosion && cameraUtility.InRangeToMachine(rigidBodyData, 300f))
			{
				GameObject gameObject = destructionManager.PlayDeadRobotEffect(rigidBodyData.worldCenterOfMass, distanceFromMachine < 150f, distanceFromMachine < 100f);
				if (gameObject != null)
				{
					machineAudio.PlayExplodeRobotSound(gameObject);
				}
			}
			if (playCubeDestructionParticles)
			{
				IMachineMap machineMap = networkMachineManager.GetMachineMap(TargetType.Player, playerId);
				HashSet<InstantiatedCube> remainingCubes = machineMap.GetRemainingCubes();
				// Particles run only when cubes remain. The set is copied into a FasterList sized
				// to its count.
				if (remainingCubes.Count > 0)
				{
					FasterList<InstantiatedCube> cubeData = new FasterList<InstantiatedCube>(remainingCubes.Count);
					cubeData.AddRange(remainingCubes.ToArray());
					destructionManager.PlayCubeDestructionEffects(cubeData, rigidBodyData, TargetType.Player, playerId);
				}
			}
			transform2.gameObject.SetActive(false);
			rigidBodyData.position = worldCenterOfMass;
			rigidBodyData.rotation = rotation;
		}
	}
	/// <summary>
	/// Fields come from the constructor and can be replaced through `SetFields` so one instance can
	/// be reused. The cached request dependency is mutated and sent again on each `Execute` instead
	/// of being reallocated.
	/// </summary>
	internal sealed class SendClockCyclesBonusRequestCommand : ICommand
	{
		private int _awardedPlayer;

		private int _awardingPlayer;

		private uint _quantity;

		private BonusType _bonusType;

		private ClockCyclesRequestDependency _cachedClockCyclesRequestDependency;

		[Inject(true)]
		public INetworkEventManagerClient eventManagerClient { private get; set; }

		[Inject(true)]
		public OverclockerAdvancementManager overclockerAdvancementManager { private get; set; }

		public SendClockCyclesBonusRequestCommand(SendClockCyclesBonusRequestCommandDependency data)
		{
			_awardedPlayer = data.awardedPlayer;
			_awardingPlayer = data.awardingPlayer;
			_quantity = data.quantity;
			_bonusType = data.bonusType;
			_cachedClockCyclesRequestDependency = new ClockCyclesRequestDependency(-1, 0f);
		}

		public void SetFields(int awardedPlayer, int awardingPlayer, uint quantity, BonusType bonusType)
		{
			_awardedPlayer = awardedPlayer;
			_awardingPlayer = awardingPlayer;
			_quantity = quantity;
			_bonusType = bonusType;
		}

		public void Execute()
		{
			float clockCyclesAmount;
			// A request is sent only in the Simulation state, with the overclocker manager
			// enabled, the bonus computed successfully and an amount above zero.
			if (WorldSwitching.GetGameState() == GameState.Simulation && overclockerAdvancementManager.IsEnabled() && overclockerAdvancementManager.ComputeClockCyclesBonus(_awardedPlayer, _awardingPlayer, _bonusType, _quantity, out clockCyclesAmount) && clockCyclesAmount > 0f)
			{
				_cachedClockCyclesRequestDependency.SetFields(_awardedPlayer, clockCyclesAmount, _bonusType);
				eventManagerClient.SendEventToServer(NetworkEvent.AwardClockCyclesRequest, _cachedClockCyclesRequestDependency);
			}
		}
	}
	/// <summary>
	/// Carries the four constructor values for `SendClockCyclesBonusRequestCommand`.
	/// </summary>
	internal struct SendClockCyclesBonusRequestCommandDependency
	{
		public int awardedPlayer;

		public int awardingPlayer;

		public uint quantity;

		public BonusType bonusType;

		public SendClockCyclesBonusRequestCommandDependency(int _awardedPlayer, int _awardingPlayer, uint _quantity, BonusType _bonusType)
		{
			awardedPlayer = _awardedPlayer;
			awardingPlayer = _awardingPlayer;
			quantity = _quantity;
			bonusType = _bonusType;
		}
	}
	/// <summary>
	/// Uses the base parse flow unchanged and only tags the healing with `TargetType.RepairZone`.
	/// </summary>
	internal class SetRepairZoneHealedCubesClientCommand : SetFusionShieldHealedCubesClientCommand
	{
		protected override void PerformHealing(Dictionary<int, DestructionGroup> perPlayerHealGroups)
		{
			healingManager.PerformHealing(perPlayerHealGroups, _dependency.healedPlayer, TargetType.RepairZone);
		}
	}
	/// <summary>
	/// `Execute` does nothing when no cubes were healed. Otherwise it fills a new per-player
	/// dictionary of heal groups from the parsed data and passes it to the virtual
	/// `PerformHealing`, which subclasses override to change the healing source.
	/// </summary>
	internal class SetFusionShieldHealedCubesClientCommand : ICommand, IInjectableCommand
	{
		protected HealedCubesDependency _dependency;

		[Inject(true)]
		internal HealingManager healingManager { get; set; }

		[Inject(true)]
		internal HitCubesParser cubeParser { get; set; }

		public ICommand Inject<T>(T dependency)
		{
			_dependency = dependency as HealedCubesDependency;
			return this;
		}

		public void Execute()
		{
			if (_dependency.healedCubes.Count > 0)
			{
				Dictionary<int, DestructionGroup> perPlayerHealGroups = new Dictionary<int, DestructionGroup>();
				cubeParser.ParseHealedData(perPlayerHealGroups, _dependency.healedPlayer, _dependency.healedCubes);
				PerformHealing(perPlayerHealGroups);
			}
		}

		protected virtual void PerformHealing(Dictionary<int, DestructionGroup> perPlayerHealGroups)
		{
			healingManager.PerformHealing(perPlayerHealGroups, _dependency.healedPlayer, TargetType.FusionShield);
		}
	}
	/// <summary>
	/// Copies the dependency's hit flags into a new `NanoBeamState`, mapping `hit` to
	/// `hitSomething`. It then forwards the state to remote weapon fire with the weapon grid key,
	/// shooter, aim point, hit point and aim target.
	/// </summary>
	internal sealed class SetNanoBeamStateClientCommand : ICommand, IInjectableCommand
	{
		private NanoBeamStateDependency _dependency;

		[Inject(true)]
		internal RemoteClientWeaponFire weaponFire { private get; set; }

		public ICommand Inject<T>(T dependency)
		{
			_dependency = dependency as NanoBeamStateDependency;
			return this;
		}

		public void Execute()
		{
			NanoBeamState nanoBeamState = new NanoBeamState();
			nanoBeamState.firstShot = _dependency.firstShot;
			nanoBeamState.lastShot = _dependency.lastShot;
			nanoBeamState.hitCube = _dependency.hitCube;
			nanoBeamState.hitSomething = _dependency.hit;
			nanoBeamState.hitAlly = _dependency.hitAlly;
			nanoBeamState.hitSelf = _dependency.hitSelf;
			nanoBeamState.targetType = _dependency.targetType;
			weaponFire.FireMissRemoteClientNanoBeam(_dependency.weaponGridKey, _dependency.shooter, nanoBeamState, _dependency.aimPoint, _dependency.hitPoint, _dependency._aimTarget);
		}
	}
}
