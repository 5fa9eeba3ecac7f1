/*
 * Turns hits on machines into cube and machine destruction, then plays the matching particle,
 * sound and light effects. PerformDestruction resolves each hit player's machine map, rigidbody,
 * cluster and health status and hands them to ApplyDestruction. ApplyDestruction sorts cubes into
 * destroyed and damaged lists, detaches cubes cut off from the main cluster, and asks the health
 * status whether the machine died. A living machine goes through DestroyCubes, which deactivates
 * cubes and notifies the physics, reporting and healing services. A dead one goes through
 * DestroyMachine, which kills every remaining cube. Pooled effect objects are preallocated at
 * framework initialization and are returned to the pool by the recycle components added to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomClasses;
using CustomClasses.Simulation;
using CustomClasses.SpawnProtection;
using Simulation;
using Svelto.Command;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;

/// <summary>
/// Hooks into the framework lifecycle: it subscribes to spawn-out events once dependencies are
/// injected, preallocates effect pools on initialization, and unsubscribes on destruction.
/// </summary>
internal sealed class DestructionManager : IWaitForFrameworkDestruction,
	                                        IWaitForFrameworkInitialization,
	                                        IInitialize
{
	private const uint B1 = 715094163u;

	/// <summary>
	/// Public batch interval in seconds, exposed for other classes.
	/// </summary>
	public const float BATCH_TIME = .5f;

	/// <summary>
	/// Cube particle effects play only while the camera is within this distance of the hit machine.
	/// </summary>
	private const float MAX_CUBE_PARTICLE_DISTANCE = 240.0f;
	/// <summary>
	/// Debris and hardware spark effects use this shorter range; a dead robot also spawns its
	/// explosion addition only when closer than this.
	/// </summary>
	private const float MAX_DEBRIS_PARTICLE_DISTANCE = 150.0f;

	/// <summary>
	/// Quality level at which debris is pooled and played.
	/// </summary>
	private const int DEBRIS_MIN_QUALITY_LEVEL = 2;
	/// <summary>
	/// Hardware sparks play from this quality level up; the explosion addition loads only above it.
	/// </summary>
	private const int HARDWARE_DEBRIS_MIN_QUALITY_LEVEL = 1;

	/// <summary>
	/// Static, so every instance shares these lists. ApplyDestruction clears them at the start of
	/// each hit, and anything that needs their contents later has to copy them.
	/// </summary>
	private static FasterList<InstantiatedCube> _destroyedCubes = new FasterList<InstantiatedCube>(128);
	/// <summary>
	/// Holds cubes that were hit but kept some health. Entries move to _destroyedCubes if the cube
	/// turns out to be cut off from the main cluster.
	/// </summary>
	private static FasterList<InstantiatedCube> _damagedCubes = new FasterList<InstantiatedCube>(32);

	DestroyedCubesFinder _destroyedCubesFinder = new DestroyedCubesFinder();

	/// <summary>
	/// Two separate GetComponent caches: one for the particle systems on effect children, one for
	/// ChunkMeshUpdater lookups on machine objects.
	/// </summary>
	ComponentCache _particleSystemCache = new ComponentCache(ComponentCacheType.GetComponent);
	ComponentCache _componentCache = new ComponentCache(ComponentCacheType.GetComponent);

	UnityEngine.GameObject _deadCubePrefab;
	UnityEngine.GameObject _deadProtoniumPrefab;
	UnityEngine.GameObject _deadProtoniumPrefab_E;
	UnityEngine.GameObject _debrisPrefab;
	UnityEngine.GameObject _hardwareDestruction;
	UnityEngine.GameObject _explosionAddition;

	/// <summary>
	/// Read once in OnFrameworkInitialized; later quality changes don't affect which effects load
	/// or play.
	/// </summary>
	int _qualityLevel;

	[Inject(true)]
	public MachineClusterContainer machineClusterContainer { private get; set; }
	[Inject(true)]
	public MachineSelfDestructEffect machineTeleport { private get; set; }
	[Inject(true)]
	public DestructionReporter destructionReporter { private get; set; }
	[Inject(true)]
	public GameObjectPool pool { private get; set; }
	[Inject(true)]
	public RobotHealthStatus robotHealthStatus { private get; set; }
	[Inject(true)]
	public RobotHealthStatusContainer robotHealthStatusContainer { private get; set; }
	[Inject(true)]
	public MachineSpawnDispatcher machineSpawnDispatcher { private get; set; }
	[Inject(true)]
	public ICommandFactory commandFactory { private get; set; }
	[Inject(true)]
	public CubeHealingPropagator healingPropagator { private get; set; }
	[Inject(true)]
	public PhysicsActivatorRunner physicsActivatorRunner { private get; set; }
	[Inject(true)]
	public RigidbodyDataContainer rigidbodyDataContainer { private get; set; }
	[Inject(true)]
	public PlayerTeamsContainer playerTeamsContainer { private get; set; }
	[Inject(true)]
	public NetworkMachineManager machineManager { private get; set; }
	[Inject(true)]
	public MachinesContainer machineContainer { private get; set; }
	[Inject(true)]
	internal CubeRatingData cubeRatingData { private get; set; }
	[Inject(true)]
	public CameraHelper cameraUtility { private get; set; }
	[Inject(true)]
	public SpawnProtectionManager spawnProtection { private get; set; }
	[Inject(true)]
	internal IMachineTeleportAudio machineAudio { private get; set; }

	/// <summary>
	/// OnFrameworkInitialized passes these prefab fields to the pool, so they need to be set before
	/// it runs.
	/// </summary>
	public void SetEffectData(DeadCubeEffectData effectData)
	{
		_deadCubePrefab = effectData.deadCubePrefabPlayer;
		_deadProtoniumPrefab = effectData.protoniumDestroy;
		_deadProtoniumPrefab_E = effectData.protoniumDestroy_E;
		_debrisPrefab = effectData.debrisPrefabPlayer;
	}

	public void OnDependenciesInjected()
	{
		machineSpawnDispatcher.onSpawnedOut += OnSpawnedOut;
	}

	public void OnFrameworkInitialized()
	{
		// Both the pooled assets and their counts depend on this value.
		_qualityLevel = QualitySettingsUtility.qualityLevel;

		// The sparks asset loads at every quality level. Its null check below guards against a
		// failed load.
		_hardwareDestruction = AssetBundleContainer.LoadGameObject("RC_Garage_sparks");

		if (_qualityLevel > HARDWARE_DEBRIS_MIN_QUALITY_LEVEL)
		{
			_explosionAddition = AssetBundleContainer.LoadGameObject("Explosion_Addition");
		}

		if (_hardwareDestruction != null) 
		{
			pool.Preallocate(_hardwareDestruction, 20, AddRecycleOnInitForHardwareDestr);
		}

		if (_explosionAddition != null)
		{
			pool.Preallocate(_explosionAddition, 8, AddRecycleOnInit);
		}

		// Debris stays unpooled below quality 2; ActuallyPlayDebrisParticleEffect checks the same
		// threshold before it uses the pool.
		if (_qualityLevel >= DEBRIS_MIN_QUALITY_LEVEL)
		{
			pool.Preallocate(_debrisPrefab, 30, AddRecycleOnInit);
		}

		// Dead cube particles count toward the secondary particle limit only when the tracker is
		// in low quality mode.
		Action<UnityEngine.GameObject> method = AddRecycleOnInitForCubeParticleDontCount;
		if (ParticleTracker.IsLowQuality)
			method = AddRecycleOnInitForCubeParticle;

		// Pool size grows by 10 per quality level and is capped at 60. Quality 0 gives 30, quality
		// 2 gives 50, and quality 3 or higher gives 60.
		pool.Preallocate(_deadCubePrefab, UnityEngine.Mathf.Min(30 + QualitySettingsUtility.qualityLevel * 10, 60),
			method);
		pool.Preallocate(_deadProtoniumPrefab, 20, AddRecycleOnInitForCubeParticle);
		pool.Preallocate(_deadProtoniumPrefab_E, 20, AddRecycleOnInitForCubeParticle);
		pool.Preallocate(machineTeleport.ExplosionPrefab, 8, AddRecycleOnInit);
	}

	public void OnFrameworkDestroyed()
	{
		machineSpawnDispatcher.onSpawnedOut -= OnSpawnedOut;
	}

	/// <summary>
	/// Returns true when at least one hit group belongs to the local player, so the caller can
	/// shake the camera. A null dictionary returns false and changes nothing.
	/// </summary>
	public bool PerformDestruction(Dictionary<int, DestructionGroup> perPlayerDestructionGroups,
		int shooterId, Byte3 weaponGridKey, TargetType type, bool playVisuals = true)
	{
		bool applyShake = false;

		if (perPlayerDestructionGroups == null)
			return false;

		foreach (KeyValuePair<int, DestructionGroup> pair in perPlayerDestructionGroups)
		{
			int hitPlayerId = pair.Key;
			// The machine id and target type form the combined key that every container lookup
			// below uses.
			int machineId = machineContainer.GetActiveMachineId(type, hitPlayerId) ;
			int combinedKey = LookupKey.GetCombinedKey(type, hitPlayerId, machineId);

			DestructionGroup destructionGroup = pair.Value;

			IMachineMap machineMap = machineManager.GetMachineMapLookupKey(combinedKey);
			UnityEngine.Rigidbody rb = rigidbodyDataContainer.GetRigidBodyDataLookupKey(combinedKey);
			MachineCluster machineCluster = machineClusterContainer.GetMachineClusterLookupKey(combinedKey);
			RobotHealthStatus.RobotStatus roboStatus = robotHealthStatusContainer.GetRoboStatusLookupKey(combinedKey);

			bool targetIsMe = false;
			if (type == TargetType.Player)
			{
				targetIsMe = playerTeamsContainer.IsMe(hitPlayerId, TargetType.Player);
				// The shake flag is only set for player targets. Base and tower hits never request
				// a shake.
				if (!applyShake && targetIsMe)
				{
					applyShake = true;
				}
			}

			ApplyDestruction(destructionGroup, shooterId, hitPlayerId,
				machineMap, rb, machineCluster, targetIsMe, roboStatus, type, playVisuals);
		}

		return applyShake;
	}

	/// <summary>
	/// Handles one player's hit. The machine's cube count is captured before any removal, so
	/// DestroyCubes can compare it with the count that remains afterwards.
	/// </summary>
	void ApplyDestruction(DestructionGroup destructionGroup, int shooterId, int hitPlayerId,
		IMachineMap machineMap, UnityEngine.Rigidbody rb, MachineCluster machineCluster, bool targetIsMe,
		RobotHealthStatus.RobotStatus roboStatus, TargetType targetType, bool playVisuals = true)
	{
		int oldNumCubes = machineMap.GetRemainingCubes().Count;

		if (destructionGroup.RB == null)
			return;

		_destroyedCubes.Clear();
		_damagedCubes.Clear();

		// A cube mapped to 0 has no health left and counts as destroyed; any other value is only
		// damage. The shared lists were just cleared, so they hold only this hit.
		foreach (KeyValuePair<InstantiatedCube, int> p in destructionGroup.cubes)
		{
			if (p.Value == 0) {
				_destroyedCubes.Add (p.Key);
			} else {
				_damagedCubes.Add (p.Key);
			}
		}

		if (rb == null)
		{
			// The hit is logged and dropped. The cubes already sorted into the shared lists stay
			// there until the next call clears them.
			UnityEngine.Debug.LogException(new Exception("ShootingException - DelayedCubesDestruction called with null RB"));
			return;
		}

		UnityEngine.Transform rbRoot = rb.transform;

		//find cubes that were destoyed in this blast by searching for cubes which got separated from the main piece cluster
		FasterList<InstantiatedCube> separatedCubeInstances = _destroyedCubesFinder.FindSeperatedCubes(_destroyedCubes);

		//If any destroyed cubes were still connected to the root, they need to be moved to a new cluster so they're no longer part of the machine cluster.
		//This step also ensures that no damage is applied to them in subsequent hits.
		UpdateDestroyedCubes(separatedCubeInstances);

		//Recalculate the health of the cubes that were in the machine and see if it's dead.
		bool machineIsDead = RecalculateIsMachineDestroyed(_destroyedCubes, roboStatus);

		// The health status picks one of two branches: a surviving machine loses just the
		// destroyed cubes, while a dead machine loses every remaining cube.
		if (!machineIsDead)
		{
			DestroyCubes(shooterId, hitPlayerId, machineMap, oldNumCubes, rb, rbRoot,
				separatedCubeInstances, targetIsMe, machineCluster, targetType, playVisuals);
		}
		else
		{
			DestroyMachine(destructionGroup, shooterId, hitPlayerId, machineMap, rb,
				rbRoot, machineCluster,	targetIsMe, targetType, playVisuals);
		}
	}

	/// <summary>
	/// Each separated cube is forced to zero health and moves from the damaged list to the
	/// destroyed list, so it is reported exactly once.
	/// </summary>
	private void UpdateDestroyedCubes(FasterList<InstantiatedCube> separatedCubeInstances)
	{
		for (int i = 0, count = separatedCubeInstances.Count; i < count; i++)
		{
			InstantiatedCube curCube = separatedCubeInstances[i];

			//after we've determined what is destroyed on the primary, we want all cubes disconnected from
			//the main cluster so they don't get damaged again when subsequent projectiles hit. this is ok because
			//cubes that are no longer connected won't contribute to the health of the machine anyway
			KillCube(curCube);

			// if we blow off a cube that was not already destroyed, we need to make sure it doesn't get double counted
			if(_damagedCubes.Contains(curCube))
				_damagedCubes.Remove(curCube);
			// Contains is not checked here, so a separated cube that was already in the destroyed
			// list is added a second time.
			_destroyedCubes.Add(curCube);
		}
	}

	/// <summary>
	/// Order matters. Cubes are deactivated first, so the remaining count and physics see the new
	/// map. Physics, the reporter and healing then read lastDamageApplied before the loops at the
	/// end reset it to zero.
	/// </summary>
	void DestroyCubes(int shooterId, int hitPlayerId, IMachineMap machineMap, int oldNumCubes,
		UnityEngine.Rigidbody rb, UnityEngine.Transform rbRoot, FasterList <InstantiatedCube> separatedCubeInstances,
		bool targetIsMe, MachineCluster machineCluster, TargetType targetType, bool playVisuals = true)
	{
		int numDestroyed = _destroyedCubes.Count;

		if (numDestroyed > 0)
		{
			// Removes the cubes from the map and breaks their links. The remaining cube count read
			// below depends on this having happened first.
			DeactivateCubes(_destroyedCubes, machineMap);

			if (playVisuals)
			{
				// The effects get their own copy, so later Clear calls on the shared static list
				// don't change what they receive.
				FasterList<InstantiatedCube> list = new FasterList<InstantiatedCube>(numDestroyed);
				for (int index = 0; index < numDestroyed; index++)
				{
					list.Add(_destroyedCubes[index]);
				}

				PlayCubeDestructionEffects(list, rb, targetType, hitPlayerId);
			}
		}

		//Finding all cubes which weren't destroyed

		int numRemaining = machineMap.GetRemainingCubes().Count;
		int activeMachineId = machineContainer.GetActiveMachineId(targetType, hitPlayerId);

		physicsActivatorRunner.RunPhysicsActivatorOnDestroy(rb, _destroyedCubes, _damagedCubes,
			hitPlayerId, numRemaining , oldNumCubes, targetIsMe, machineCluster, targetType);

		destructionReporter.PostCubeDestroyed(false, shooterId, hitPlayerId, targetType, rbRoot.parent,
			_destroyedCubes, _damagedCubes, targetIsMe, machineMap);



		healingPropagator.UpdateCurableCubesOnDestroy(_destroyedCubes, _damagedCubes, targetType, hitPlayerId, activeMachineId);

		// numDestroyed is reused as a plain loop bound. The damage fields are cleared on both
		// lists so the next hit starts its totals from zero.
		numDestroyed = _damagedCubes.Count;
		for (int index = 0; index < numDestroyed; index++)
		{
			InstantiatedCube deadCube2 = _damagedCubes[index];

			deadCube2.lastDamageApplied = 0;
			deadCube2.lastShieldDamageApplied = 0;
		}

		numDestroyed = _destroyedCubes.Count;
		for (int index = 0; index < numDestroyed; index++)
		{
			InstantiatedCube deadCube2 = _destroyedCubes[index];
			deadCube2.lastDamageApplied = 0;
			deadCube2.lastShieldDamageApplied = 0;
		}
	}

	/// <summary>
	/// A leaner version of DestroyCubes for cubes that leave by teleport. There is no damaged list,
	/// no visual effects and no reporter call, and healing gets the teleport-out update instead.
	/// </summary>
	internal void TeleportOutCubes(int hitPlayerId, FasterList<InstantiatedCube> destroyedCubes,
		IMachineMap machineMap, int oldNumCubes, UnityEngine.Rigidbody rb, bool targetIsMe,
		MachineCluster machineCluster, TargetType targetType)
	{
		if (destroyedCubes.Count > 0)
		{
			DeactivateCubes(destroyedCubes, machineMap);

			//Finding all cubes which weren't destroyed
			int numRemaining = machineMap.GetRemainingCubes().Count;

			// The physics activator takes a damaged list, so an empty one is passed because
			// teleported cubes have no partial damage.
			var damagedCubes = new FasterList<InstantiatedCube>();

			physicsActivatorRunner.RunPhysicsActivatorOnDestroy(rb, destroyedCubes,damagedCubes,
				hitPlayerId, numRemaining, oldNumCubes, targetIsMe, machineCluster, targetType);

			healingPropagator.UpdateCurableCubesOnTeleportOut(destroyedCubes, targetType, hitPlayerId);

			for (int i = 0; i < destroyedCubes.Count; i++)
			{
				InstantiatedCube deadCube2 = destroyedCubes[i];
				deadCube2.lastDamageApplied = 0;
				deadCube2.lastShieldDamageApplied = 0;
			}
		}
	}

	/// <summary>
	/// Plays the robot explosion for player targets within 300 units. The explosion addition needs
	/// a distance under 150 and the light a distance under 100; distance is measured once and
	/// reused.
	/// </summary>
	void DestroyMachine(DestructionGroup des, int shooterId, int hitPlayerId, IMachineMap machineMap, UnityEngine.Rigidbody rb,
		UnityEngine.Transform rbRoot, MachineCluster machineCluster, bool isMe, TargetType targetType,
		bool playVisuals = true)
	{
		float distance = cameraUtility.GetDistanceFromMachine(rb, true);

		if (targetType == TargetType.Player && cameraUtility.InRangeToMachine(rb, 300f, false))
		{
			UnityEngine.GameObject explosionGO = PlayDeadRobotEffect(des.RB.worldCenterOfMass, distance < MAX_DEBRIS_PARTICLE_DISTANCE, distance < 100f);
			// The sound attaches to the explosion object, so if the effect returned null, no sound
			// plays.
			if (Config.Current.Misc.PlayExplosionSoundOnRobotDestruction && explosionGO != null)
			{
				machineAudio.PlayExplodeRobotSound(explosionGO);
			}
		}

		UnityEngine.Transform board = GameUtility.GetMachineBoard(rbRoot).transform;

		// The set is copied into a list before the cubes are killed, and the list goes on to the
		// mesh updater, the effects and the reporter.
		HashSet<InstantiatedCube> remainingCubes = machineMap.GetRemainingCubes();

		FasterList<InstantiatedCube> destroyedCubes = null;
		int rem = remainingCubes.Count;
		if (rem > 0)
		{
			destroyedCubes = new FasterList<InstantiatedCube>(remainingCubes.Count);
			destroyedCubes.AddRange(remainingCubes.ToArray());

			//destroy cubes last
			for (int i = 0; i < rem; i++)
			{
				KillCube (destroyedCubes [i]);
			}

			// Team bases and fusion towers use a chunk mesh that must drop the dead cubes'
			// indices. Errors here are logged and do not stop the effects or the report that
			// follow.
			if (targetType == TargetType.TeamBase  || targetType == TargetType.FusionTower) {
				try {
					ChunkMeshUpdater chunkMeshUpdater = _componentCache.Get<ChunkMeshUpdater>(rb.gameObject);
					if(chunkMeshUpdater != null)
						chunkMeshUpdater.UpdateIndices(destroyedCubes, null);
				}
				catch (Exception e)
				{
					Utility.Console.LogError(e);
				}
			}

			if (playVisuals)
			{
				PlayCubeDestructionEffects(destroyedCubes, rb, targetType, hitPlayerId);
			}
		}

		// The reporter is called even when no cubes remained, and then it receives a null
		// destroyed list. The damaged list is always null for a dead machine.
		destructionReporter.PostCubeDestroyed(true, shooterId, hitPlayerId, targetType, rbRoot.parent, destroyedCubes,
			null, isMe, machineMap);

		// Only player robots hide their board; bases and towers keep theirs.
		if (targetType == TargetType.Player) {
			board.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The destroyed cubes come out of the health status first, so the death check sees the reduced
	/// total. On death they are added back, so a fatal hit leaves the status's cube set as it was.
	/// </summary>
	bool RecalculateIsMachineDestroyed(FasterList<InstantiatedCube> destroyedCubes, RobotHealthStatus.RobotStatus robotStatus)
	{
		robotHealthStatus.RemoveDestroyedCubes(destroyedCubes, robotStatus);
		bool machineIsDead = robotHealthStatus.IsPlayerDead(robotStatus);
		if(machineIsDead)
			robotHealthStatus.AddRespawnedCubes(destroyedCubes, robotStatus);
		return machineIsDead;
	}

	/// <summary>
	/// For each cube, the cell's health and healing are zeroed, the cell is removed from the map,
	/// its GameObject is hidden if it has one, and the cube's node links are broken. It assumes
	/// every cube has a cell at its grid position.
	/// </summary>
	public void DeactivateCubes(FasterList<InstantiatedCube> deadCubes, IMachineMap machineMap)
	{
		for (int i = 0, count = deadCubes.Count; i < count; i++)
		{
			InstantiatedCube deadCube = deadCubes[i];
			MachineCell cell = machineMap.GetCellAt(deadCube.gridPos);
			cell.info.health = 0;
			cell.info.healingAmount = 0;
			machineMap.RemoveCube(cell.info);

			if (cell.gameObject != null)
			{
				cell.gameObject.SetActive(false);
			}

			deadCube.cubeNodeInstance.BreakLinks();
		}
	}

	public void PlayCubeDestructionEffects(FasterList<InstantiatedCube> deadCubes, UnityEngine.Rigidbody rb, TargetType targetType, int targetId)
	{
		// Nothing plays while the framework shuts down or when the camera is beyond
		// MAX_CUBE_PARTICLE_DISTANCE from the machine.
		if (FrameworkInfo.isClosing)
			return;

		if (!cameraUtility.InRangeToMachine(rb, MAX_CUBE_PARTICLE_DISTANCE, true))
			return;

		// Team bases are checked through IsMyTeam with the id alone; other types pass their target
		// type to IsOnMyTeam.
		bool isEnemy = targetType != TargetType.TeamBase ? !playerTeamsContainer.IsOnMyTeam(targetType, targetId) : !playerTeamsContainer.IsMyTeam(targetId);
		int shownCount = deadCubes.Count();

		MachineScale.MachineScaleData scaleData = MachineScale.Get(targetType);

		if (targetType == TargetType.Player)
		{
			// combine cubes of the same color together for chassis particle effect
			Dictionary<UnityEngine.Color, Int3> cubeColors = new Dictionary<UnityEngine.Color, Int3>();
			Dictionary<UnityEngine.Color, InstantiatedCube> cubes = new Dictionary<UnityEngine.Color, InstantiatedCube>();
			Dictionary<UnityEngine.Color, int> colorCount = new Dictionary<UnityEngine.Color, int>();

			int shownDebrisCount = 0;
			foreach (var cube in deadCubes)
			{
				if (cube.persistentCubeData.damageCategory == CubeCategory.Chassis )
				{
					// The colour is scaled by a random factor from 0.95 to 1.05 in steps of 0.01.
					// Since each cube rolls its own factor, one paint colour can spread across up
					// to 11 buckets, giving several smaller effects instead of one.
					UnityEngine.Color col = cube.colour * (1f + UnityEngine.Random.Range(-5, 6) * .01f);
					int count;
					if (colorCount.TryGetValue(col, out count))
					{
						colorCount[col]++;
						// Grid positions are summed per bucket and later divided by the bucket's
						// count, which places the effect at the group's mean cell. Cells (2,0,0)
						// and (4,2,0) give (3,1,0).
						cubeColors[col] += (Int3)cube.gridPos;
					}
					else
					{
						colorCount.Add(col, 1);
						cubes.Add(col, cube);
						cubeColors.Add(col, (Int3)cube.gridPos);
					}
				}
				else if (cube.persistentCubeData.damageCategory != CubeCategory.Cosmetic )
				{
					// Non-chassis, non-cosmetic cubes get individual debris, capped at the first
					// 15 per call and only while the particle tracker allows it.
					shownDebrisCount++;
					if (shownDebrisCount <= 15 && ParticleTracker.InBounds())
					{
						ActuallyPlayDebrisParticleEffect(cube, rb, targetType);
					}

					// && binds tighter than ||, so the sparks play for shielded driving cubes or
					// for any hardware cube.
					if(cube.persistentCubeData.damageCategory == CubeCategory.Driving && cube.hasShield || cube.persistentCubeData.damageCategory == CubeCategory.Hardware)
					{
						if (ParticleTracker.InBounds())
						{
							ActuallyPlayHardwareDebrisParticleEffect(cube, rb, targetType);
						}
					}
				}
			}

			foreach (var pair in colorCount)
			{
				// Once the secondary particle budget runs out in low quality mode, the method
				// returns, skipping every remaining colour group.
				if (ParticleTracker.IsLowQuality && !ParticleTracker.InBoundsSecondary())
					return;

				var position = cubeColors[pair.Key] / pair.Value;
				ActuallyPlayDeadCubeParticleEffect((Byte3)position, cubes[pair.Key], pair.Value, rb, 
					scaleData, targetType, isEnemy);
			}
		}
		else
		{

			if (!ParticleTracker.InBounds())
				return;

			if (shownCount == 0)
				return;

			// Non-player targets group cubes into blocks with one effect per block. Below 50 cubes
			// a block is 10, below 200 it is 20, from 1000 up it is a tenth of the count, and
			// otherwise it is 100. For example, 2500 cubes give blocks of 250.
			bool big = false;
			int blockSize;
			if (shownCount < 50)
			{
				blockSize = 10;
				big = true;
			} 
			else if (shownCount < 200)
			{
				blockSize = 20;
			} 
			else if (shownCount >= 1000)
			{
				blockSize = shownCount / 10;
			} 
			else
			{
				blockSize = 100;
			}

			int i = 0;

			// For small counts, base and tower cubes and chassis cubes are grouped by 10 at the
			// first cube of each group. Other cubes play debris one at a time. 23 grouped cubes
			// give effects of 10, 10 and then 3.
			if (big)
			{
				//for teambases let's spawn them less, but we want the gray ones for visibility
				InstantiatedCube groupedCube = null;
				foreach (var cube in deadCubes)
				{
					if (targetType == TargetType.TeamBase ||
					    targetType == TargetType.FusionTower ||
							cube.persistentCubeData.category == CubeCategory.Chassis)
					{
						if (groupedCube == null)
							groupedCube = cube;
						i++;
						if (i == blockSize)
						{
							ActuallyPlayDeadCubeParticleEffect(groupedCube.gridPos, groupedCube,
								blockSize, rb, scaleData, targetType, isEnemy);
							groupedCube = null;
							i = 0;
						}
					}
					else
					{
						ActuallyPlayDebrisParticleEffect(cube, rb, targetType);
					}
				}

				// Emits the leftover partial group, using the count reached so far.
				if (groupedCube != null)
				{
					ActuallyPlayDeadCubeParticleEffect(groupedCube.gridPos, groupedCube,
						i, rb, scaleData, targetType, isEnemy);
				}
			}
			else
			{
				// Each block's effect sits at its first cube and is sized by the cubes actually
				// left. 130 cubes at block size 20 give six blocks of 20 and a last block of 10.
				while (i < shownCount)
				{
					int theBlockSize = UnityEngine.Mathf.Min(blockSize, shownCount - i);
					InstantiatedCube deadCube = deadCubes[i];

					ActuallyPlayDeadCubeParticleEffect(deadCube.gridPos, deadCube,
						theBlockSize, rb, scaleData, targetType, isEnemy);
					i += blockSize;
				}
			}
		}
	}

	/// <summary>
	/// The cube's remaining health is added to its damage record before zeroing, so reports see the
	/// full loss. A cube with 40 health and 10 damage recorded ends with 50 recorded.
	/// </summary>
	void KillCube(InstantiatedCube cube)
	{
		cube.lastDamageApplied += cube.health;
		cube.health = 0;
	}

	/// <summary>
	/// Pool setup for longer effects. The object starts inactive, returns itself to the pool,
	/// disables after 5 seconds and counts against the primary particle budget.
	/// </summary>
	void AddRecycleOnInit(UnityEngine.GameObject go)
	{
		go.SetActive(false);
		var recycle = go.AddComponent<AutoRecycleBehaviour>();
		recycle.SetPool(pool);
		DisableAfterTime after = go.AddComponent<DisableAfterTime>();
		after.life = 5f;
		go.AddComponent<CountAsParticle>();
	}

	/// <summary>
	/// Setup for cube particles that stay off the particle budget. The object disables after 1
	/// second.
	/// </summary>
	void AddRecycleOnInitForCubeParticleDontCount(UnityEngine.GameObject go)
	{
		go.SetActive(false);
		var recycle = go.AddComponent<AutoRecycleBehaviour>();
		recycle.SetPool(pool);
		DisableAfterTime after = go.AddComponent<DisableAfterTime>();
		after.life = 1f;
	}

	/// <summary>
	/// Same as the uncounted setup, plus a marker that counts against the secondary particle
	/// budget.
	/// </summary>
	void AddRecycleOnInitForCubeParticle(UnityEngine.GameObject go)
	{
		AddRecycleOnInitForCubeParticleDontCount (go);
		go.AddComponent<CountAsParticleSecondary>();
	}

	/// <summary>
	/// Each spark system's start size is doubled and its lifetime scaled by a random 1.2 to 1.3,
	/// with looping turned off. The cube particle setup is then applied, followed by a separate
	/// DisableAfterTime set to 1.2 seconds.
	/// </summary>
	void AddRecycleOnInitForHardwareDestr(UnityEngine.GameObject go)
	{
		var particles  = go.GetComponentsInChildren<UnityEngine.ParticleSystem>();
		foreach (var p in particles)
		{
			p.startSize *= 2f;

			p.startLifetime *= UnityEngine.Random.Range(1.2f, 1.3f);
			p.loop = false;
		}

		AddRecycleOnInitForCubeParticle(go);

		DisableAfterTime after = go.AddComponent<DisableAfterTime>();
		after.life = 1.2f;
	}

	/// <summary>
	/// Uses one pooled object for a whole block of cubes. Each child particle system is scaled by
	/// the cube root of the block size times 0.6666, so 27 cubes give a scale of about 2. It emits
	/// one particle per cube, capped at 1000.
	/// </summary>
	void ActuallyPlayDeadCubeParticleEffect(Byte3 gridPos, InstantiatedCube deadCube, int numCubesDestroyed,
		UnityEngine.Rigidbody rb, MachineScale.MachineScaleData scaleData, TargetType targetType, bool isEnemy)
	{
		if (FrameworkInfo.isClosing)
			return;

		UnityEngine.GameObject go = GetDeadCubePrefab(targetType, isEnemy);

		// GetDeadCubePrefab returns null once the player pool is empty, and then this block plays
		// no effect.
		if(go == null)
			return;

		UnityEngine.Transform rbTransform = rb.transform;
		UnityEngine.Vector3 position = GridScaleUtility.GetCubeWorldPosition(rbTransform, gridPos, scaleData);

		if (cameraUtility.InRangeToMachine(rb, MAX_CUBE_PARTICLE_DISTANCE, true))
		{
			go.SetActive(true);
			UnityEngine.Transform goTransform = go.transform;
			goTransform.position = position;

			// need to set particle scale since the particle is constant size, regardless of the blockSize param
			foreach (UnityEngine.Transform child in goTransform)
			{
				UnityEngine.ParticleSystem particle = _particleSystemCache.Get<UnityEngine.ParticleSystem>(child.gameObject);
				if (particle != null)
				{
					child.localScale = UnityEngine.Vector3.one * FastCubeRoot(numCubesDestroyed) * .6666f;
					UnityEngine.Material mat = particle.renderer.material;
					// Only player cubes take their own paint colour; bases and towers keep the
					// prefab's material colour.
					if(targetType == TargetType.Player)
						mat.SetColor("_Color", deadCube.colour);

					particle.Emit(UnityEngine.Mathf.Min(1000, numCubesDestroyed));
				}
			}
		}
	}

	UnityEngine.GameObject GetDeadCubePrefab(TargetType targetType, bool isEnemy)
	{
		switch (targetType)
		{
			case TargetType.Player:
				// Player effects are skipped once the pool has no objects left, instead of drawing
				// from it.
				if (pool.GetObjectCount(_deadCubePrefab) <= 0)
				{
					return null;
				}

				if(ParticleTracker.IsLowQuality)
					return pool.Use(_deadCubePrefab, null, AddRecycleOnInitForCubeParticle);
				else
					return pool.Use(_deadCubePrefab, null, AddRecycleOnInitForCubeParticleDontCount);

			case TargetType.FusionTower:
			case TargetType.TeamBase:
				if (isEnemy)
				{
					return pool.Use(_deadProtoniumPrefab_E, null, AddRecycleOnInitForCubeParticle);
				}

				return pool.Use(_deadProtoniumPrefab, null, AddRecycleOnInitForCubeParticle);

			// Other target types get the prefab object itself back, not a pooled instance.
			default:
				return _deadCubePrefab;

		}
	}

	void ActuallyPlayDebrisParticleEffect(InstantiatedCube deadCube, UnityEngine.Rigidbody rb, TargetType targetType)
	{
		if (_qualityLevel >= DEBRIS_MIN_QUALITY_LEVEL)
		{
			UnityEngine.Transform rbTransform = rb.transform;

			// The grid position is converted to a local offset, rotated by the rigidbody's
			// rotation and added to its world position.
			UnityEngine.Vector3 position = rbTransform.position + rbTransform.rotation * GridScaleUtility.GridToWorld(deadCube.gridPos, targetType);

			if (cameraUtility.InRangeToMachine(rb, MAX_DEBRIS_PARTICLE_DISTANCE, true))
			{
				UnityEngine.GameObject go = pool.Use(_debrisPrefab, null, AddRecycleOnInit);

				go.SetActive(true);
				UnityEngine.Transform t = go.transform;
				t.position = position;

				UnityEngine.ParticleSystem particle = go.particleSystem;
				// The system is reset to time zero with its children before playing, so a recycled
				// object starts its emission fresh.
				particle.Simulate(0f, true, true);
				particle.Play(true);
			}
		}
	}

	void ActuallyPlayHardwareDebrisParticleEffect(InstantiatedCube deadCube, UnityEngine.Rigidbody rb, TargetType targetType)
	{
		// The sparks asset may have failed to load in OnFrameworkInitialized; in that case nothing
		// plays.
		if (_hardwareDestruction == null)
			return;

		if (_qualityLevel >= HARDWARE_DEBRIS_MIN_QUALITY_LEVEL)
		{
			UnityEngine.Transform rbTransform = rb.transform;

			// The random offset of up to 0.2 and the small lift along the machine's up axis keep
			// sparks from several cubes in one cell from stacking exactly.
			UnityEngine.Vector3 position = rbTransform.position 
				+ rbTransform.rotation * GridScaleUtility.GridToWorld(deadCube.gridPos, targetType) 
				+ UnityEngine.Random.insideUnitSphere * 0.2f
				+ rbTransform.up * 0.1f;

			if (cameraUtility.InRangeToMachine(rb, MAX_DEBRIS_PARTICLE_DISTANCE, true))
			{
				UnityEngine.GameObject go = pool.Use(_hardwareDestruction, null, AddRecycleOnInitForHardwareDestr);
				go.SetActive(true);
				UnityEngine.Transform t = go.transform;
				t.position = position;

				UnityEngine.ParticleSystem particle = go.particleSystem;
				particle.Simulate(0f, true, true);
				particle.Play(true);
				particle.loop = false;
			}
		}
	}

	/// <summary>
	/// Despite the name, this is a plain Pow call with exponent one third.
	/// </summary>
	float FastCubeRoot(float param)
	{
		return UnityEngine.Mathf.Pow(param, 1f / 3f);
	}

	/// <summary>
	/// Returns the main explosion object so a sound can attach to it, or null while closing or if
	/// anything inside throws.
	/// </summary>
	public UnityEngine.GameObject PlayDeadRobotEffect(UnityEngine.Vector3 worldPos, bool playAddition, bool playLight)
	{
		if (FrameworkInfo.isClosing)
			return null;

		try
		{

			UnityEngine.GameObject recyclableParticle = pool.Use(machineTeleport.ExplosionPrefab, null, AddRecycleOnInit);
			recyclableParticle.transform.position = worldPos;
			recyclableParticle.SetActive(true);
			UnityEngine.ParticleSystem particle = recyclableParticle.particleSystem;
			particle.Simulate(0f, true, true);
			particle.particleSystem.Play(true);

			if (playAddition && _explosionAddition != null && ParticleTracker.InBounds())
			{
				UnityEngine.GameObject recyclableParticle2 = pool.Use(_explosionAddition, null, AddRecycleOnInit);
				recyclableParticle2.transform.position = worldPos;
				recyclableParticle2.SetActive(true);
				UnityEngine.ParticleSystem particle2 = recyclableParticle2.particleSystem;
				particle2.Simulate(0f, true, true);
				particle2.particleSystem.Play(true);

				// The addition is parented under the main explosion.
				recyclableParticle2.transform.parent = recyclableParticle.transform;
			}

			// The day light needs lighting quality 3 and particle budget left. A night battle at
			// quality 4 adds a second, higher light. Each light starts at zero intensity and its
			// callback drives it from there.
			if (playLight && Config.Current.Graphics.Lighting.RobotExplosionLight && 
				Config.Current.Graphics.Lighting.ValidateQuality(3) && ParticleTracker.InBounds())
			{
				BlinkingLightBehaviour blb = BlinkingLights.StartLight(worldPos + UnityEngine.Vector3.up * 0.75f, ExplosionLight);
				blb.light.intensity = 0f;

				if (LobbyClientUnity.nightBattle && Config.Current.Graphics.Lighting.ValidateQuality(4))
				{
					blb = BlinkingLights.StartLight(worldPos + UnityEngine.Vector3.up * 1.2f, ExplosionLightNight);
					blb.light.intensity = 0f;
				}
			}

			return recyclableParticle;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}

		return null;
	}

	/// <summary>
	/// Light callback. Brightness falls linearly from 1 to 0 over 0.5 seconds, and the light is
	/// disabled after that. At 0.25 seconds, lum is 0.5, giving intensity 2 and range 22.5, with a
	/// red tint at 0.15.
	/// </summary>
	void ExplosionLight(UnityEngine.Light light, float lifeTime, float deltaSec)
	{
		float life = 0.5f;
		float lum = 1f - lifeTime / life;

		if (lum < 0f)
			lum = 0f;
		light.color = new UnityEngine.Color(0.91f, 0.52f, 0.1725f) + UnityEngine.Color.red * 0.3f * lum;
		light.intensity = 4f * lum;
		light.range = 15f + 15f * lum;

		if (lifeTime > life)
			light.gameObject.SetActive(false);
	}

	/// <summary>
	/// Night variant. It lasts 0.9 seconds with a wider range and no red tint. At 0.45 seconds,
	/// intensity is about 1.42 and range is 37.5.
	/// </summary>
	void ExplosionLightNight(UnityEngine.Light light, float lifeTime, float deltaSec)
	{
		float life = 0.9f;
		float lum = 1f - lifeTime / life;

		if (lum < 0f)
			lum = 0f;
		light.color = new UnityEngine.Color(0.91f, 0.82f, 0.7725f);
		light.intensity = 2.833f * lum;
		light.range = 25f + 25f * lum;

		if (lifeTime > life)
			light.gameObject.SetActive(false);
	}

	/// <summary>
	/// Removes each cube's cell from the map by grid position.
	/// </summary>
	void RemoveDestroyedCubesFromMachineMap(List<InstantiatedCube> cubes, IMachineMap machineMap)
	{
		foreach (InstantiatedCube cube in cubes)
		{
			machineMap.RemoveCellFromMachineMap(cube.gridPos);
		}
	}

	/// <summary>
	/// Only players still alive on spawn-out are made to self-destruct, but the reporter hears
	/// about every spawn-out through ItMustSelfDestructOnDisconnection.
	/// </summary>
	void OnSpawnedOut(SpawnOutParamaters paramaters)
	{
		if (paramaters.livePlayersController.IsPlayerAlive( TargetType.Player, paramaters.playerId))
		{
			ItMustSelfDestructOnDisconnection(paramaters.playerId, paramaters.playerName
				, paramaters.machineRootContainer, paramaters.machineManager);
		}
	}

	void ItMustSelfDestructOnDisconnection(int playerId, string playerName, MachineRootContainer machineRootContainer,
		NetworkMachineManager machineManager)
	{
		int myActiveMachineId = machineContainer.GetActiveMachineId(TargetType.Player, playerId);
		UnityEngine.GameObject machineRoot = machineRootContainer.GetMachineRoot(TargetType.Player, playerId, myActiveMachineId);

		// The self-destruct command runs only if the player's active machine still has a root
		// object. The reporter call below runs either way.
		if (machineRoot != null)
		{
			SelfDestructClientCommand cmd = commandFactory.Build<SelfDestructClientCommand>(playerId);
			cmd.Execute();
		}

		destructionReporter.OnSpawnedOut(playerId, playerName, machineManager);
	}
}
