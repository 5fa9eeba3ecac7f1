/*
 * Fires an instant-hit projectile weapon on top of InternalBaseWeapon, built from an
 * InstantProjectileWeapon whose stats and effect prefabs it tunes and copies once at construction.
 * Each shot runs FireWeapon: it picks a spread direction, raycasts, turns distance into damage
 * with DamageAtRange, then sends either a fire command with the proposed cube damage or a miss
 * broadcast. PerformFireEffect then draws the visible tracer, impact particles, sounds, recoil and
 * lights, optionally delayed by travel time. Effect objects come from pools that
 * PreallocateEffectPools fills using the initialiser callbacks defined here. Several per-frame
 * guards keep impact particles and fire sounds to one per rendered frame.
 */
using System;
using System.Collections.Generic;
using CustomClasses;
using UnityEngine;
using Console = Utility.Console;
using Random = UnityEngine.Random;

/// <summary>
/// Slightly modified InstantProjectileWeapon
/// </summary>
internal sealed class InternalInstantProjectileWeapon : InternalBaseWeapon, INotifyMachineRecoloured
{
	//the effect that occurs when the bullet hits a cube with shields
	[MarkForDisposal]
	private GameObject _SuccessfulImpactShieldsPrefab;

	//the effect that occurs when the bullet hits a cube with shields - enemy team
	[MarkForDisposal]
	private GameObject _SuccessfulImpactShieldsPrefab_E;

	// The object to instantiate when the projectile performs a successful impact on a machine the weapon is attached to
	[MarkForDisposal]
	private GameObject _ImpactSelfPrefab;

	#region ServerSide
	/// <summary>
	/// Raised first thing in PerformFireEffect on every shot, before any range or render-distance
	/// check.
	/// </summary>
	public event Action OnFireAnimation;

	#endregion ServerSide

	private RaycastHit _rcHit;
	/// <summary>
	/// Initial damage-falloff values; InitWeaponVariables overwrites all three from the source
	/// weapon after its level and mount adjustments.
	/// </summary>
	private float _MaxDamageDistance = 50;
	private int _MinDamage = 1;
	private float _MinDamageDistance = 80;
	/// <summary>
	/// Damage at close and far range; they start as the base values and LevelUp rescales them by
	/// the overclocker factors.
	/// </summary>
	private int _currentMaxDamage;
	private int _currentMinDamage;
	/// <summary>
	/// Scales projectile speed for the tracer and for the delayed impact timing; set by LevelUp.
	/// </summary>
	private float _projectileSpeedMult = 1f;
	private bool _useGoldEffects = false;
	[MarkForDisposal]
	private GameObject _machineBoard;
	[MarkForDisposal]
	private Texture _customProjTexture;

	#region Cmd's
	/// <summary>
	/// Built lazily on the first multiplayer miss and then repopulated for each miss, so the
	/// factory is not asked for a new command per shot.
	/// </summary>
	private BroadcastMissClientCommand _cachedMissCommand;
	#endregion

	/// <summary>
	/// Frame number of the last impact particle; used so at most one impact particle spawns per
	/// frame from this weapon.
	/// </summary>
	private int _lastImpactParticleFrame;
	private System.Random _rng;
	/// <summary>
	/// Index of the last randomised fire sound variant, fed back into AudioRandomization so it can
	/// take the previous pick into account; -1 means nothing chosen yet.
	/// </summary>
	private int _rngIdx = -1;
	private int _lastFireSoundFrame;

	/// <summary>
	/// Passes the accessibility shake multipliers to the base so this weapon's camera shake follows
	/// the user's setting, then applies the stat tuning.
	/// </summary>
	internal InternalInstantProjectileWeapon(InstantProjectileWeapon bw)
		: base(bw, Config.Current.Accessibility.SMGShakeDurationMultiplier, Config.Current.Accessibility.SMGShakeMagnitudeMultiplier)
	{
		InitWeaponVariables(bw);
	}

	/// <summary>
	/// Adjusts the source weapon's stats by level and mount, then caches the final values in this
	/// instance; every step reads values left by the steps before it, so the order matters.
	/// </summary>
	private void InitWeaponVariables(InstantProjectileWeapon bw)
	{
		// Per-level damage offsets on the source weapon; e.g. a level 2 weapon with MinDamage 30
		// drops to 21 here and then to ceil(21 * 0.8) = 17 below.
		if (weaponStats.Level == 1)
		{
			bw.WeaponStats.DamageInflicted += 15;
		}
		else if (weaponStats.Level == 2)
		{
			bw.WeaponStats.DamageInflicted -= 21;
			bw.MinDamage -= 9;
		}
		else if (weaponStats.Level == 3)
		{
			bw.WeaponStats.DamageInflicted -= 18;
			bw.MinDamage -= 5;
		}

		// Any weapon whose damage exceeds 6000 is treated as level 11 from here on, which selects
		// the level 11 branches below and in the effect code.
		if (weaponStats.DamageInflicted > 6000)
		{
			weaponStats.Level = 11;
		}

		// Both falloff distances shrink for every weapon; level 11 and horizontal mounts adjust
		// them further afterwards.
		bw.MaxDamageDistance -= 15;
		bw.MinDamageDistance -= 30;

		bw.MinDamage = Mathf.CeilToInt(bw.MinDamage * 0.8f);

		var level = weaponStats.Level;
		// Levels 1 and 2 both get 40; a level not listed in the switch keeps whatever
		// stopRotationDistance the base already set.
		if (level != 1)
		{
			switch (level)
			{
				case 11:
					stopRotationDistance = 230f;
					break;
				case 9:
				case 10:
					stopRotationDistance = 105f;
					break;
				case 7:
				case 8:
					stopRotationDistance = 85f;
					break;
				case 5:
				case 6:
					stopRotationDistance = 70f;
					break;
				case 3:
				case 4:
					stopRotationDistance = 50f;
					break;
				case 2:
					stopRotationDistance = 40f;
					break;
			}
		}
		else
		{
			stopRotationDistance = 40f;
		}

		if (weaponStats.Level == 11)
		{
			// Level 11 gets a lower impact pitch, shorter falloff, faster projectiles and 50% more
			// recoil.
			hitAudioPitch = 0.6667f;
			bw.MaxDamageDistance -= 6;
			bw.MinDamageDistance -= 5;

			weaponStats.ProjectileSpeed += 6;
			weaponStats.RecoilForce *= 1.5f;
		}

		// Added before the horizontal-mount multiplier, so that multiplier scales the increased
		// value.
		accuracy.FireInstantAccuracyDecayDegrees += 0.1175f;

		// Horizontal mounts get slower vertical rotation and aim but tighter spread; levels up to
		// 2 widen their angle limits relative to the current ones, higher levels get fixed limits
		// of ±92 horizontally and -80..40 vertically.
		if (_mountingMode == MountMode.MountHorizontal)
		{
			verticalRotationMult = 0.8f;
			weaponStats.AimSpeed *= 0.975f;
			accuracy.FireInstantAccuracyDecayDegrees *= 0.9875f;
			if (weaponStats.Level <= 2)
			{
				accuracy.RepeatFireInAccuracyTotalDegrees *= 0.985f;

				moveLimits.MinHorizAngle += -15;
				moveLimits.MaxHorizAngle += 15;
				moveLimits.MinVerticalAngle += -20;
				moveLimits.MaxVerticalAngle += 8;

				bw.MinDamageDistance += 2;
			}
			else
			{
				accuracy.RepeatFireInAccuracyTotalDegrees *= 0.95f;
				accuracy.MovementInAccuracyDegrees *= 0.9825f;

				moveLimits.MinHorizAngle = -92f;
				moveLimits.MaxHorizAngle = 92f;
				moveLimits.MinVerticalAngle = -80f;
				moveLimits.MaxVerticalAngle = 40f;

				bw.MinDamageDistance += 5;
			}
		}

		// Values copied after all adjustments; these cached copies are what DamageAtRange and
		// LaunchProjectile read.
		_MaxDamageDistance = bw.MaxDamageDistance;
		_MinDamage = bw.MinDamage;
		_MinDamageDistance = bw.MinDamageDistance;
		_currentMaxDamage = bw.WeaponStats.DamageInflicted;
		_currentMinDamage = _MinDamage;

		_weaponHitEffects = bw.hitEffects;
		_SuccessfulImpactShieldsPrefab = bw._SuccessfulImpactShieldsPrefab;
		_SuccessfulImpactShieldsPrefab_E = bw._SuccessfulImpactShieldsPrefab_E;
		_ImpactSelfPrefab = bw.ImpactSelfPrefab;

		//Less accurate
		accuracy.MovementInAccuracyDegrees *= 1.08f;
		// Together with the 8% extra movement spread, lowering the threshold speed makes movement
		// spread start at slower speeds, while a shorter decay time makes repeat-fire spread build
		// up faster.
		accuracy.MovementMinThresholdSpeed *= 0.75f;

		accuracy.RepeatFireInAccuracyDecayTime *= 0.7f;

		//Increase the projectile range to compensate
		if (weaponStats.Level == 11)
		{
			// Level 11 range is raised before the general 0.74 reduction; e.g. range 200 becomes
			// 224 and then 165.76, while a lower level at 200 ends at 148.
			weaponStats.ProjectileRange += 24;

			accuracy.MovementInAccuracyDegrees *= 1.2f;
			accuracy.MovementInAccuracyDecayTime *= 0.9f;
			accuracy.MovementInAccuracyRecoveryTime *= 1.05f;
		}

		//Reduce the overall range
		weaponStats.ProjectileRange *= 0.74f;
	}

	/// <summary>
	/// Swaps in impact prefabs sized by level after the base has set up its effects, replaces the
	/// default shield-hit prefabs with level-dependent ones, and loads team-coloured variants when
	/// LobbyClientUnity.isHalloweenBattle is set.
	/// </summary>
	protected override void FixEffects()
	{
		base.FixEffects();

		// Levels 1 to 4 use the tiny ground impact, level 11 the medium one, every other level the
		// small one.
		switch (Level)
		{
			case 1:
			case 2:
			case 3:
			case 4:
				_weaponHitEffects.impactPrefab = AssetBundleContainer.LoadGameObject("RC15_GroundImpact_Tiny", "eff");
				break;

			case 11:
				_weaponHitEffects.impactPrefab = AssetBundleContainer.LoadGameObject("RC15_GroundImpact_Medium", "eff");
				break;

			default:
				_weaponHitEffects.impactPrefab = AssetBundleContainer.LoadGameObject("RC15_GroundImpact_Small", "eff");
				break;
		}

		// Only the stock shield-hit prefabs are replaced; any other prefab assigned on the source
		// weapon is kept.
		if (_SuccessfulImpactShieldsPrefab.name == "ShieldHit01")
		{
			_SuccessfulImpactShieldsPrefab = Level >= 11 ?
				AssetBundleContainer.LoadGameObject("ShieldHit01_New", "eff") :
				AssetBundleContainer.LoadGameObject("ShieldHit02", "eff");
		}

		if (_SuccessfulImpactShieldsPrefab_E.name == "ShieldHit01_E")
		{
			_SuccessfulImpactShieldsPrefab_E = Level >= 11 ?
				AssetBundleContainer.LoadGameObject("ShieldHit01_New_E", "eff") :
				AssetBundleContainer.LoadGameObject("ShieldHit02_E", "eff");
		}

		if (LobbyClientUnity.isHalloweenBattle)
		{
			// The custom tracer texture is chosen by this weapon's team and later applied to every
			// launched projectile through SetCustomTexture.
			_customProjTexture = _isEnemyTeam ?
				AssetBundleContainer.LoadTexture("tool_cannon_trail_lvl5_orange", "halloween_content") :
				AssetBundleContainer.LoadTexture("tool_cannon_trail_lvl5_green", "halloween_content");

			_weaponHitEffects.protoniumHitPrefab = AssetBundleContainer.LoadGameObject("ProtoniumCrystal_Hit_GRN", "halloween_content");
			_weaponHitEffects.protoniumHitPrefab_E = AssetBundleContainer.LoadGameObject("ProtoniumCrystal_Hit_ORNG", "halloween_content");

			if (Level >= 11)
			{
				_weaponHitEffects.successfulImpactPrefab = AssetBundleContainer.LoadGameObject("Cannon_explosion_L6_GRN", "halloween_content");
				_weaponHitEffects.successfulImpactPrefab_E = AssetBundleContainer.LoadGameObject("Cannon_explosion_L6_ORNG", "halloween_content");

				_effects.MuzzleFlashPrefab = AssetBundleContainer.LoadGameObject("SMG_MuzzleFlash_TX1_GRN", "halloween_content");
				_effects.MuzzleFlashPrefab_E = AssetBundleContainer.LoadGameObject("SMG_MuzzleFlash_TX1_ORNG", "halloween_content");

				_SuccessfulImpactShieldsPrefab = AssetBundleContainer.LoadGameObject("ShieldHit01_New_GRN", "halloween_content");
				_SuccessfulImpactShieldsPrefab_E = AssetBundleContainer.LoadGameObject("ShieldHit01_New_ORNG", "halloween_content");
			}
			else
			{
				_weaponHitEffects.successfulImpactPrefab = AssetBundleContainer.LoadGameObject("Cannon_explosion_L5_GRN", "halloween_content");
				_weaponHitEffects.successfulImpactPrefab_E = AssetBundleContainer.LoadGameObject("Cannon_explosion_L5_ORNG", "halloween_content");

				_effects.MuzzleFlashPrefab = AssetBundleContainer.LoadGameObject("SMG_MuzzleFlash_T10_GRN", "halloween_content");
				_effects.MuzzleFlashPrefab_E = AssetBundleContainer.LoadGameObject("SMG_MuzzleFlash_T10_ORNG", "halloween_content");

				_SuccessfulImpactShieldsPrefab = AssetBundleContainer.LoadGameObject("ShieldHit02_GRN", "halloween_content");
				_SuccessfulImpactShieldsPrefab_E = AssetBundleContainer.LoadGameObject("ShieldHit02_ORNG", "halloween_content");
			}
		}
	}

	/// <summary>
	/// Owner id and local-player flag are resolved from the machine board before base.Start runs,
	/// so they are already set when it executes.
	/// </summary>
	internal void Start(InstantProjectileWeapon bw)
	{
		var tempTransform = bw.transform;
		_machineBoard = GameUtility.GetMachineBoard(tempTransform);

		_ownerId = _machineRootContainer.GetPlayerFromRoot(TargetType.Player, _machineBoard);
		_isLocalPlayerWeapon = _playerTeamsContainer.IsMe(_ownerId, TargetType.Player);

		base.Start(bw);

		// Two specific impact sound events are remapped to their lower-level variants with a lower
		// pitch.
		if (_effects.AudioImpactCube == "KUB_DEMO_fabric_LaserCannon_lvl02_Impact_kube")
		{
			_effects.AudioImpactCube = "KUB_DEMO_fabric_LaserCannon_lvl01_Impact_kube";
			_effects.AudioImpactPlayerCube = "KUB_DEMO_fabric_LaserCannon_lvl01_Impact_Player_kube";
			hitAudioPitch = 0.7f;
		}
		else if (_effects.AudioImpactCube == "KUB_DEMO_fabric_LaserCannon_lvl04_Impact_kube")
		{
			_effects.AudioImpactCube = "KUB_DEMO_fabric_LaserCannon_lvl03_Impact_kube";
			_effects.AudioImpactPlayerCube = "KUB_DEMO_fabric_LaserCannon_lvl03_Impact_Player_kube";
			hitAudioPitch = 0.734f;
		}

		// These level pitches run after the remap above, so for levels 2, 4 and 9 they replace any
		// pitch it set.
		if (Level == 2)
		{
			hitAudioPitch = 0.975f;
		}
		else if (Level == 4)
		{
			hitAudioPitch = 0.98f;
		}
		else if (Level == 9)
		{
			hitAudioPitch = 1.025f;
		}

		// The gold flag only changes the colour of impact lights in InitImpactLight.
		CustomTag tag = bw.gameObject.GetComponent<CustomTag>();
		if (tag != null)
		{
			_useGoldEffects = (tag.Tag == CustomTagEnum.UseGoldWeaponEffects);
		}
	}

	/// <summary>
	/// Scales damage by the overclocker factors and derives a projectile speed multiplier from
	/// them.
	/// </summary>
	internal override void LevelUp(OverclockerLevelData levelData)
	{
		_currentMaxDamage = Mathf.FloorToInt(levelData.smgNearDamage * weaponStats.DamageInflicted);
		_currentMinDamage = Mathf.FloorToInt(levelData.smgFarDamage * _MinDamage);
		// The speed multiplier is the far factor times 0.977, clamped between min(near, 1) and
		// min(near * 0.977, 1.2); e.g. near 1.1, far 1.05 gives 1.02585 inside 1..1.0747.
		_projectileSpeedMult = Mathf.Clamp(levelData.smgFarDamage * 0.977f, Mathf.Min(levelData.smgNearDamage, 1f), Mathf.Min(levelData.smgNearDamage * 0.977f, 1.2f));
	}

	/// <summary>
	/// Warms the pools with the prefabs PerformFireEffect will use, choosing enemy or ally variants
	/// once by _useEnemyEffects.
	/// </summary>
	internal override void PreallocateEffectPools()
	{
		base.PreallocateEffectPools();

		// One tracer and impact per barrel; a second muzzle flash location means two per shot.
		int projectileCount = 1;
		if (_effects.SecondMuzzleFlashLocation != null) projectileCount++;

		if (_useEnemyEffects)
		{
			gameObjectPools.instantProjectilePool.Preallocate(_weaponHitEffects.projectilePrefab_E, projectileCount, InitializeProjectile);
			gameObjectPool.Preallocate(_weaponHitEffects.successfulImpactPrefab_E, 1, AddRecycleOnInit);
			gameObjectPool.Preallocate(_SuccessfulImpactShieldsPrefab_E, 1, AddRecycleOnInit);

			// Protonium and fusion-shield hits only occur in multiplayer arena-style modes, so
			// their effects are only pooled there.
			if (WorldSwitching.IsMultiplayer() && GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
			{
				gameObjectPool.Preallocate(_weaponHitEffects.protoniumHitPrefab_E, 1, AddRecycleOnInit);
				gameObjectPool.Preallocate(_weaponHitEffects.fusionShieldHitPrefab_E, 1, AddRecycleOnInit);
			}
		}
		else
		{
			gameObjectPools.instantProjectilePool.Preallocate(_weaponHitEffects.projectilePrefab, projectileCount, InitializeProjectile);
			gameObjectPool.Preallocate(_weaponHitEffects.successfulImpactPrefab, 1, AddRecycleOnInit);
			gameObjectPool.Preallocate(_SuccessfulImpactShieldsPrefab, 1, AddRecycleOnInit);

			if (WorldSwitching.IsMultiplayer() && GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
			{
				gameObjectPool.Preallocate(_weaponHitEffects.protoniumHitPrefab, 1, AddRecycleOnInit);
				gameObjectPool.Preallocate(_weaponHitEffects.fusionShieldHitPrefab, 1, AddRecycleOnInit);
			}
		}

		gameObjectPool.Preallocate(_weaponHitEffects.impactPrefab, projectileCount, AddRecycleOnInit);
		gameObjectPool.Preallocate(_ImpactSelfPrefab, projectileCount, AddRecycleOnInit);
		// Audio objects use numbered pool 1, the same number PlayImpactSound passes when it takes
		// one.
		gameObjectPool.Preallocate(ImpactAudioObjectName, 1, projectileCount, OnAudioPrefabInit);
	}

	/// <summary>
	/// Midpoint between the vertical pivot advanced by one fixed step of the owner's velocity and
	/// the muzzle position, so a fast-moving machine does not fire from behind itself.
	/// </summary>
	internal Vector3 GetActualMuzzlePosition()
	{
		var rgPlayer = _rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, _ownerId);
		return Vector3.Lerp(_VerticalTransform.position + rgPlayer.velocity * Time.fixedDeltaTime, GetMuzzlePosition(), 0.5f);
	}

	/// <summary>
	/// One shot: spread, raycast, hit classification, visuals, then either a damage command or a
	/// miss broadcast, and finally the base firing step.
	/// </summary>
	protected override void FireWeapon()
	{

		Vector3 position = GetActualMuzzlePosition();

		Vector3 direction;
		// The local player normally aims at the raycast target point from the corrected muzzle;
		// remote weapons and large aim offsets use the stored firing direction.
		if (!_isLocalPlayerWeapon || largeAimOffset)
			direction = CalculateProjectileAccuracy(_firingDirection);
		else
		{
			direction = CalculateProjectileAccuracy((_weaponRaycast.targetPoint - position).normalized);
		}

		WeaponRaycastUtility.Ray ray = new WeaponRaycastUtility.Ray
		{
			startPosition = position,
			direction = direction,
			range = weaponStats.ProjectileRange
		};

		// Defaults to the ray start with an up normal, so weaponRange is 0 if the raycast leaves
		// the result unchanged.
		WeaponRaycastUtility.HitResult hitResult = new WeaponRaycastUtility.HitResult()
		{
			hitPoint = ray.startPosition,
			normal = Vector3.up
		};

		bool hit = CalculateHits(ray, ref hitResult);

		float weaponRange = Vector3.Distance(hitResult.hitPoint, ray.startPosition);

		InstantiatedCube hitCube = null;
		int machineLookupKey = -1, lookupKey = -1;

		// Only destructible targets get a machine lookup key and a grid cube, which the damage
		// path and shield checks rely on.
		if (LayerToTargetType.IsTargetDestructible(hitResult.targetType))
		{
			machineLookupKey = _altMachineContainer.GetActiveMachineId(hitResult.targetType, hitResult.hitTargetId);
			lookupKey = LookupKey.GetCombinedKey(hitResult.targetType, hitResult.hitTargetId, machineLookupKey);

			IMachineMap hitMachineMap = _machineManager.GetMachineMapLookupKey(lookupKey);
			hitCube = MachineUtility.GetCubeAtGridPosition(hitResult.gridHit.hitGridPos, hitMachineMap);


		}

		// && binds tighter than ||, so this is true for an enemy player, or for a team base or
		// fusion tower that is not the shooter's own.
		hitLastFrame = (hitResult.targetType == TargetType.Player && !hitResult.hitSelf && !hitResult.hitAlly)
			|| hitResult.targetType == TargetType.TeamBase && !hitResult.hitOwnBase
			|| hitResult.targetType == TargetType.FusionTower && !hitResult.hitOwnBase;

		if (hitLastFrame)
		{
			lastFrameHitCube = hitCube;
		}

		// The friendly-hit flag passed as hitSelf covers self, ally and own base, so all three
		// suppress normal impact effects.
		PerformFireEffect(hitResult.targetType, hit, hitResult.hitSelf || hitResult.hitAlly || hitResult.hitOwnBase, hitResult.normal, direction, weaponRange, true, _isLocalPlayerWeapon, hitCube, _cameraHelper.GetDistanceFromMachine(TargetType.Player, _ownerId, true));


		//Only send a damage command if the weapon hit something and hit an enemy
		bool hitDestructible = hit && LayerToTargetType.IsTargetDestructible(hitResult.targetType) && !hitResult.hitSelf && !hitResult.hitAlly && !hitResult.hitOwnBase;

		bool sentCommand = false;

		if (hitDestructible)
		{
			IMachineMap machineMap = _machineManager.GetMachineMapLookupKey(lookupKey);
			Rigidbody rigidbodyLookupKey = _rigidbodyDataContainer.GetRigidBodyDataLookupKey(lookupKey);

			Vector3 cubeWorldPosition = GridScaleUtility.GetCubeWorldPosition(hitCube.gridPos, rigidbodyLookupKey, hitResult.targetType);
			Vector3 localHitPoint = (hitResult.hitPoint - cubeWorldPosition);

			// A shot that rounds to zero damage sends no fire command and falls through to the
			// miss broadcast.
			int damageInFlicted = DamageAtRange(lookupKey);
			if (damageInFlicted > 0)
			{
				// Damage is only computed on the shooter's own client; in multiplayer a weapon
				// owned by another player reaching this point throws.
				if (_ownerId != _playerTeamsContainer.localPlayerId && WorldSwitching.IsMultiplayer())
				{
					//SHOULD NEVER HAPPEN, THIS IS A COOP COSMETIC ONLY
					throw new Exception("Internal Error");
				}

				int teamId = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);
				float protonivity = _gameStats.GetProtonivityForTeam(hitResult.targetType, teamId);
				// The proposed damage is scaled by the team's protonivity; the destruction group
				// is turned into per-cube hit info, and a command is only sent when at least one
				// cube is affected.
				DestructionGroup destructionGroup = _damagePropagator.GetProposedDamage(hitResult.hitTargetId, hitCube, damageInFlicted, 0f, 0, 1.4f, 1 * protonivity, machineMap, rigidbodyLookupKey, hitResult.targetType);
				List<HitCubeInfo> hitCubeInfos = new List<HitCubeInfo>();

				_damagePropagator.GenerateDestructionGroupHitInfo(hitResult.hitTargetId, destructionGroup, ref hitCubeInfos, machineMap);

				if (hitCubeInfos.Count > 0)
				{
					var weaponFireDependency = new WeaponFireDependency(GetMuzzlePosition(), hitResult.hitPoint, localHitPoint, _ownerId, _machineId, gridPos, hitCubeInfos, Simulation.NetworkTime.FloatTime);

					SendFireCommand(hitResult.targetType, weaponFireDependency, Riptide.MessageSendMode.reliable);
					sentCommand = true;
				}
			}
		}

		// Every shot that sent no damage command, whether a miss, a friendly hit or zero damage,
		// is broadcast in multiplayer so others can show it.
		if (!sentCommand && WorldSwitching.IsMultiplayer())
		{
			if (_cachedMissCommand == null)
			{
				_cachedMissCommand = _commandFactory.Build<BroadcastMissClientCommand>();
			}

			_cachedMissCommand.Populate(hitResult.hitPoint, hit, this, _ownerId, _machineId, hitResult.hitSelf || hitResult.hitAlly || hitResult.hitOwnBase, hitResult.targetType, hitResult.normal);

			_cachedMissCommand.Execute();
		}

		BaseFireWeapon(_ownerId);
	}

	/// <summary>
	/// Damage from the distance between the owner's driving seat and the target's centre of mass,
	/// not the hit point: full damage inside the max distance, minimum beyond the min distance, a
	/// smooth curve between.
	/// </summary>
	private int DamageAtRange(int targetLookup)
	{
		Vector3 weaponPosition = _drivingSeatsContainer.GetDrivingSeat(TargetType.Player, _ownerId).position;
		Vector3 targetCenterOfMass = _rigidbodyDataContainer.GetRigidBodyDataLookupKey(targetLookup).worldCenterOfMass;
		// The squared distance is rounded up before comparing, so a target exactly on the boundary
		// counts as just outside it.
		float sqrDistance = Mathf.Ceil((targetCenterOfMass - weaponPosition).sqrMagnitude);

		//Inside the range that the weapon does full damage
		if (sqrDistance < _MaxDamageDistance * _MaxDamageDistance)
		{
			return Mathf.FloorToInt(_currentMaxDamage * modifiers.GetModifierValue(_ownerId, ModifierAspect.Strength_SmgWeapon) * modifiers.GetModifierValue(_ownerId, ModifierAspect.StatFactorShipAndWeapon));
		}

		//Outside the range that the weapon does its minimum damage
		if (sqrDistance > _MinDamageDistance * _MinDamageDistance)
		{
			return Mathf.FloorToInt(_currentMinDamage * modifiers.GetModifierValue(_ownerId, ModifierAspect.Strength_WeaponRange) * modifiers.GetModifierValue(_ownerId, ModifierAspect.StatFactorShipAndWeapon));
		}

		//In the range between minRange and MaxRange we want to smoothly lerp towards the minimum damage
		var dist = Mathf.Sqrt(sqrDistance);

		float numeratorConditional = dist - _MaxDamageDistance;
		float denominatorConditional = _MinDamageDistance - _MaxDamageDistance;
		var input = (numeratorConditional) / (denominatorConditional);

		// sin(π/2 + π·t) runs from 1 to -1 as t goes 0→1; after shifting and halving the weight
		// runs 1→0 as a cosine ease. E.g. max 35, min 50, distance 42.5 gives t = 0.5, weight 0.5,
		// halfway damage.
		var totalGradient = Mathf.Sin(Mathf.PI * .5f + Mathf.PI * input);

		//Shift the curve up above the X axis
		totalGradient += 1f;

		//range 0->1
		totalGradient /= 2f;

		// Keeps the weight within 0..1 so the lerp never goes past either damage value.
		totalGradient = Mathf.Clamp01(totalGradient);

		// The end points use different modifiers (range strength for the far value, weapon
		// strength for the near one), and the blend rounds up while the two flat cases round down.
		int distanceScaledDamage = Mathf.CeilToInt(Mathf.Lerp(_currentMinDamage * modifiers.GetModifierValue(_ownerId, ModifierAspect.Strength_WeaponRange), _currentMaxDamage * modifiers.GetModifierValue(_ownerId, ModifierAspect.Strength_SmgWeapon), totalGradient)
			* modifiers.GetModifierValue(_ownerId, ModifierAspect.StatFactorShipAndWeapon));
		return distanceScaledDamage;
	}

	private bool CalculateHits(WeaponRaycastUtility.Ray ray, ref WeaponRaycastUtility.HitResult hitResult)
	{
		// Targets the opposing team's fusion shield tag and ignores the shooter's own occupied
		// cells, so the ray does not hit its own machine there.
		WeaponRaycastUtility.Parameters parameters = new WeaponRaycastUtility.Parameters
		{
			machineRootContainer = _machineRootContainer,
			playerTeamsContainer = _playerTeamsContainer,
			machineManager = _machineManager,
			fusionShieldTag = !_isEnemyTeam ? WeaponRaycastUtility.ENEMY_FUSION_SHIELD_TAG : WeaponRaycastUtility.ALLY_FUSION_SHIELD_TAG,
			shooterId = _ownerId,
			ignoredSelfCells = occupiedCells
		};

		// The shared raycast fills hitResult in place and returns whether anything was hit.
		return WeaponRaycastUtility.RaycastWeaponHit(ray, parameters, ref hitResult);
	}

	#region Effects

	#region Projectile

	/// <summary>
	/// Pool initialiser for tracers: colliders are stripped so the visual never collides, and the
	/// object starts inactive and recycles back into the instant projectile pool.
	/// </summary>
	private void InitializeProjectile(GameObject go)
	{
		var ip = go.GetComponent<InstantProjectile>();
		if (ip == null)
		{
			ip = go.AddComponent<InstantProjectile>();
		}

		//Remove this colliders
		var colliders = go.GetComponentsInChildren<Collider>();

		for (int i = 0; i < colliders.Length; i++)
		{
			GameObject.Destroy(colliders[i]);
		}

		go.SetActive(false);

		//Set up recycling
		AutoRecycleBehaviour recycler = go.AddComponent<AutoRecycleBehaviour>();
		recycler.SetPool(gameObjectPools.instantProjectilePool);
	}

	private void AddRecycleOnInitWOParticles(GameObject go)
	{
		//Turn it off
		go.SetActive(false);

		//Set up recycling
		var recycler = go.AddComponent<AutoRecycleBehaviour>();
		recycler.SetPool(gameObjectPool);
	}

	/// <summary>
	/// Impact audio objects turn themselves off after 3 seconds and recycle into numbered pool 1.
	/// </summary>
	private void OnAudioPrefabInit(GameObject go)
	{
		go.SetActive(false);

		DisableAfterTime dat = go.AddComponent<DisableAfterTime>();
		dat.life = 3f;

		AutoRecycleBehaviour recycle = go.AddComponent<AutoRecycleBehaviour>();
		recycle.SetNumberedPool(gameObjectPool, 1);
	}

	#endregion Projectile

	#region Impact Effects

	/// <summary>
	/// Returns the impact prefab for a hit, or null for none. Shielded cubes get the shield hit;
	/// other hits use the target's hit effect; friendly hits only show the self-impact when not
	/// zoomed or on environment.
	/// </summary>
	private GameObject SelectImpactPrefab(TargetType targetType, bool hit, bool hitSelf, InstantiatedCube hitCubeInstance)
	{
		//we don't want to play the impact prefab in our own face
		if (!hitSelf)
		{
			bool hasShields = false;
			// A null cube, as for non-destructible targets, counts as unshielded.
			if (hitCubeInstance != null && hitCubeInstance.shields > 0)
			{
				hasShields = true;
			}

			if (_useEnemyEffects)
			{
				if (hasShields)
				{
					return specialWeaponEffects.ResolvePrefab(_SuccessfulImpactShieldsPrefab_E, specialWeaponEffects._SuccessfulImpactShieldsPrefab_E);
				}
				else
				{
					return GetHitEffect(targetType, _useEnemyEffects);
				}
			}
			else
			{
				// - Bullet impacts a reinforced cube
				if (hasShields)
				{
					return specialWeaponEffects.ResolvePrefab(_SuccessfulImpactShieldsPrefab, specialWeaponEffects._SuccessfulImpactShieldsPrefab);
				}
				else
				{
					return GetHitEffect(targetType, _useEnemyEffects);
				}
			}
		}
		else if (!_zoomed || targetType == TargetType.Environment)
		{
			return _ImpactSelfPrefab;
		}

		return null;
	}

	private GameObject SelectSpecialPrefab(TargetType targetType)
	{
		return GetSpecialHitEffect(targetType, _useEnemyEffects);
	}

	#endregion Impact Effects

	/// <summary>
	/// Plays all visuals and sounds for one shot; FireWeapon calls it, and it can also be called
	/// with a shot's data from elsewhere. The impact point is rebuilt from the corrected muzzle,
	/// direction and distance.
	/// </summary>
	internal void PerformFireEffect(TargetType targetType, bool hit, bool hitSelf, Vector3 hitNormal, Vector3 direction, float distance, bool recoil, bool camShake, InstantiatedCube hitCubeInstance, float shooterDistanceToCamera)
	{
		if (OnFireAnimation != null)
		{
			OnFireAnimation();
		}

		Vector3 muzzlePosition = GetMuzzlePosition();
		Vector3 hitPosition = GetActualMuzzlePosition() + direction.normalized * distance;

		//Out of render distance - don't spawn these
		if (IsOutOfRenderDistance(hitPosition))
		{
			// Beyond render distance nothing is spawned, but hits on destructible non-friendly
			// targets still play their impact sound.
			if (TargetTypeUtil.IsDestructible(targetType) && !hitSelf)
			{
				PlayImpactSound(targetType, hitSelf, hitPosition, hitCubeInstance);
			}
			return;
		}

		Quaternion quat = Quaternion.LookRotation(hitNormal);

		float distanceToHitPoint = _cameraHelper.GetDistanceFromPoint(hitPosition, true, 4f);

		// Particles need the weapon to be spectated or the particle tracker to be in bounds, and
		// an average frame time under 0.35 s.
		bool shouldParticleEffect = (IsSpectatedPlayersWeapon() || ParticleTracker.InBounds()) && TimeC.avgDeltaTime < 0.35f;

		GameObject impactPrefab = SelectImpactPrefab(targetType, hit, hitSelf, hitCubeInstance);

		// Impact particle, impact sound and special effect run at most once per frame per weapon.
		if (impactPrefab != null && _lastImpactParticleFrame != TimeC.framesSinceSceneStart)
		{
			// For target types that delay the impact and hits over 20 units away, particle and
			// sound wait for the tracer; e.g. distance 100, speed 200, multiplier 1 gives a 0.4 s
			// delay.
			if (TargetTypeUtil.DelaysInternalInstantImpact(targetType) && distance > 20)
			{
				TaskRunner.Instance.RunWithDelay(() =>
				{
					if (ParticleTracker.InBounds() && distanceToHitPoint < 200f)
					{
						PlayParticleEffect(hitPosition, quat, impactPrefab);
					}

					PlayImpactSound(targetType, hitSelf, hitPosition, hitCubeInstance);
				}, distance / weaponStats.ProjectileSpeed * _projectileSpeedMult * .8f);
			}
			else
			{
				if (shouldParticleEffect && (distanceToHitPoint < 200f || IsSpectatedPlayersWeapon()))
				{
					PlayParticleEffect(hitPosition, quat, impactPrefab);
				}
				PlayImpactSound(targetType, hitSelf, hitPosition, hitCubeInstance);
			}

			// The special effect has a tighter range of 150 units than the impact particle's 200.
			GameObject specialPrefab = SelectSpecialPrefab(targetType);
			if (shouldParticleEffect && (distanceToHitPoint < 150f || IsSpectatedPlayersWeapon()))
			{
				PlayParticleEffect(hitPosition, quat, specialPrefab);
			}

			_lastImpactParticleFrame = TimeC.framesSinceSceneStart;

		}

		if (camShake)
		{
			ApplyCameraShake();
		}

		// Tracers are always spawned, even when particles are skipped; a second barrel takes a
		// second tracer from the pool.
		GameObject projGobj = null;
		GameObject secondProjectileGobj = null;
		if (_useEnemyEffects)
		{
			GameObject proj = specialWeaponEffects.ResolvePrefab(_weaponHitEffects.projectilePrefab_E, specialWeaponEffects.projectilePrefab_E);
			projGobj = gameObjectPools.instantProjectilePool.Use(proj, null, InitializeProjectile);
			if (_effects.SecondMuzzleFlashLocation != null)
			{
				secondProjectileGobj = gameObjectPools.instantProjectilePool.Use(proj, null, InitializeProjectile);
			}
		}
		else
		{
			GameObject proj = specialWeaponEffects.ResolvePrefab(_weaponHitEffects.projectilePrefab, specialWeaponEffects.projectilePrefab);
			projGobj = gameObjectPools.instantProjectilePool.Use(proj, null, InitializeProjectile);
			if (_effects.SecondMuzzleFlashLocation != null)
			{
				secondProjectileGobj = gameObjectPools.instantProjectilePool.Use(proj, null, InitializeProjectile);
			}
		}

		projGobj.transform.localScale = Vector3.one;

		LaunchProjectile(muzzlePosition, hitPosition, projGobj, targetType);

		// The second tracer is mirrored in x and fired from the second muzzle after
		// SecondEffectDelay + 0.03 s, but only when particles are allowed.
		if (shouldParticleEffect && secondProjectileGobj != null)
		{
			secondProjectileGobj.transform.localScale = new Vector3(-1, 1, 1);
			TaskRunner.Instance.RunWithDelay(() =>
			{
				if (!_isDestroyed)
				{
					LaunchProjectile(GetSecondMuzzlePosition(), hitPosition, secondProjectileGobj, targetType);

					if (hitCubeInstance != null && hitCubeInstance.shields > 0)
					{
						PlayImpactSound(targetType, hitSelf, hitPosition, hitCubeInstance);
					}
				}
			}, _effects.SecondEffectDelay + .03f);

			// At quality 3 or higher a second delayed impact particle follows the second tracer,
			// still limited by the once-per-frame check.
			if (TargetTypeUtil.DelaysInternalInstantImpact(targetType) && impactPrefab != null && distance > 20 && qualityLevel >= 3)
			{
				TaskRunner.Instance.RunWithDelay(() =>
				{
					if (!_isDestroyed && _lastImpactParticleFrame != TimeC.framesSinceSceneStart && ParticleTracker.InBounds())
					{
						PlayParticleEffect(hitPosition, quat, impactPrefab);
						_lastImpactParticleFrame = TimeC.framesSinceSceneStart;
					}

					if (targetType == TargetType.Environment)
					{
						PlayImpactSound(targetType, hitSelf, hitPosition, hitCubeInstance);
					}
				}, (distance / weaponStats.ProjectileSpeed * _projectileSpeedMult) * 0.80667f + _effects.SecondEffectDelay + 0.04f);
			}
		}

		if (recoil)
		{
			base.ApplyRecoil();

			// Recoil is applied again after SecondEffectDelay unless the weapon has been destroyed
			// by then.
			if (_effects.SecondMuzzleFlashLocation != null)//recoils twice if there are 2 muzzle flashes
			{
				TaskRunner.Instance.RunWithDelay(() =>
				{
					if (!isDestroyed)
					{
						base.ApplyRecoil();
					}
				}, _effects.SecondEffectDelay);
			}
		}

		// An inactive weapon object skips fire sound, muzzle flash and lights, but the tracers and
		// impacts above have already run.
		if (!transform.gameObject.activeInHierarchy)
			return;

		float distanceFromCamera = _cameraHelper.GetDistanceFromMachine(TargetType.Player, _ownerId, false);

		//Play fire Sound and instantiate muzzle flash
		if (distanceFromCamera < 250f)
		{
			PlayFiringSound();
			// Level 11 passes three quarters of the shooter's camera distance to the muzzle flash.
			if (weaponStats.Level >= 11)
			{
				InstantiateMuzzleFlash(shooterDistanceToCamera * 0.75f, Vector3.zero);
			}
			else
			{
				InstantiateMuzzleFlash(shooterDistanceToCamera, Vector3.zero);
			}
		}

		if (shouldParticleEffect)
		{
			// Impact lights and protonivity effects are only for the local shooter or hits within
			// 100 units of the camera.
			if (_isLocalPlayerWeapon || distanceToHitPoint < 100f)
			{
				bool playingFlickeringLight = targetType == TargetType.FusionTower || targetType == TargetType.TeamBase;
				//Conditions:
				//  - quality level
				//  - cube, shield hit, base or core
				if (Config.Current.Graphics.Lighting.SmgImpactLights && Config.Current.Graphics.Lighting.ValidateQualityForWeaponImp() && !hitSelf)
				{
					if (playingFlickeringLight || targetType == TargetType.Player || targetType == TargetType.FusionShield)
					{
						// Offset 0.11 along the surface normal so the light sits just off the hit
						// surface.
						BlinkingLights.StartLight(hitPosition + (hitNormal * 0.11f), UpdateImpactLight, InitImpactLight);
					}
				}

				if (playingFlickeringLight)
				{
					int playerTeam = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);
					var protonivity = _gameStats.GetProtonivityForTeam(TargetType.FusionTower, playerTeam);
					// Jittered within a 0.15 radius sphere around the hit point.
					ProtonivityHitEffects.TrySpawn(ProtonivityHitType.Small, protonivity, playerTeam, hitPosition + Random.insideUnitSphere * 0.15f, Quaternion.identity);
				}
			}
		}
	}

	/// <summary>
	/// Gold weapons get a fixed pale yellow; otherwise the team colour is blended a quarter of the
	/// way to white.
	/// </summary>
	private void InitImpactLight(Light light)
	{
		if (_useGoldEffects)
		{
			light.color = Color.Lerp(Color.yellow, Color.white, .33f);
		}
		else
		{
			TeamColourUtility.ColourLight(_playerTeamsContainer.IsOnEnemyTeam(TargetType.Player, _ownerId), light, _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId));
			light.color = Color.Lerp(light.color, Color.white, .25f);
		}
	}

	/// <summary>
	/// Fades the light linearly over 0.3 s and scales it by level; e.g. at 0.15 s a level 5 weapon
	/// gets intensity 25 × 0.5 × 0.5 = 6.25. Levels 1 and below use the floor of 0.19 for intensity
	/// and 0.49 for range.
	/// </summary>
	private void UpdateImpactLight(Light light, float lifeTime, float deltaSec)
	{
		float lerp = 1f - (lifeTime / 0.3f);

		float intensityLevelOffset = Mathf.Max(Level * .1f, 0.19f);
		float rangeLevelOffset = Mathf.Max(Level * .1f, 0.49f);

		if (Level >= 11)
		{
			light.intensity = 27.5f * lerp * intensityLevelOffset;
			light.range = 5.889f * lerp * rangeLevelOffset;
		}
		else
		{
			light.intensity = 25f * lerp * intensityLevelOffset;
			light.range = 3.334f * lerp * rangeLevelOffset;
		}

		// Once lifetime passes 0.3 s the factor goes negative and the light object is switched
		// off.
		if (lerp < 0)
		{
			light.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A null prefab is skipped, so callers may pass whatever the selectors return.
	/// </summary>
	private void PlayParticleEffect(Vector3 hitPosition, Quaternion quat, GameObject particlePrefab)
	{
		if (particlePrefab != null)
		{
			GameObject flash = gameObjectPool.Use(particlePrefab, null, AddRecycleOnInit);
			flash.SetActive(true);

			flash.transform.position = hitPosition;
			flash.transform.rotation = quat;

			flash.particleSystem.Play(true);
		}
	}

	/// <summary>
	/// Any exception while firing the tracer is logged and the object deactivated, so a failed
	/// tracer never stays visible or stops the rest of the shot.
	/// </summary>
	private void LaunchProjectile(Vector3 launchPosition, Vector3 hitPosition, GameObject projGobj, TargetType targetType)
	{
		try
		{

			projGobj.SetActive(true);

			InstantProjectile instantProjectile = GlobalCache.GetProjectile<InstantProjectile>(projGobj);

			// Speed varies randomly by about ±3.3% per tracer, and the last argument says whether
			// the spectated player owns this weapon.
			instantProjectile.Fire(launchPosition, hitPosition, _MaxDamageDistance, weaponStats.ProjectileSpeed * _projectileSpeedMult * UnityEngine.Random.Range(0.966667f, 1.033333f), targetType, (_spectateTarget == _ownerId));
			instantProjectile.SetCustomTexture(_customProjTexture);

		}
		catch (Exception ex)
		{
			Console.LogError(ex);

			if (projGobj != null)
			{
				projGobj.SetActive(false);
			}
		}
	}

	#endregion Effects

	#region Update Methods

	public override void WeaponUpdate(float deltaTime)
	{
		base.WeaponUpdate(deltaTime);
		UpdateFiring();
	}

	/// <summary>
	/// Fires when the input is held or a shot is queued, provided the weapon manager allows it; the
	/// queued flag is cleared only when a shot actually goes.
	/// </summary>
	private void UpdateFiring()
	{
		if (cubeInput.Fire || fireQueued)
		{
			if (weaponManager != null && weaponManager.CanFire(this))
			{
				fireQueued = false;
				fireCommand.Execute();
			}
		}
	}

	#endregion Update Methods

	#region Sounds

	/// <summary>
	/// Plays at most one fire sound per frame, attached to the horizontal pivot, or to this
	/// transform when there is none.
	/// </summary>
	private void PlayFiringSound()
	{
		if (_lastFireSoundFrame == TimeC.framesSinceSceneStart)
		{
			return;
		}
		//Play fire Sound
		Transform parentTransform = _HorizontalTransform;

		if (parentTransform == null)
		{
			parentTransform = transform;
		}

		var soundData = AudioRandomization.Data;
		var soundEventToPlay = _effects.AudioFire;

		// Events with no randomisation entry play as they are; otherwise a variant is chosen with
		// this weapon's own random generator.
		if (!soundData.ContainsKey(soundEventToPlay))
		{
			Fabric.EventManager.Instance.PostEvent(soundEventToPlay, Fabric.EventAction.PlaySound, parentTransform.gameObject);
		}
		else
		{
			if (_rng == null)
			{
				var now = DateTime.Now;
				// The generator is created once, seeded from the grid position hash and the
				// current day, hour and month.
				_rng = new System.Random(gridPos.GetHashCode() + now.Day * now.Hour + now.Month);
			}

			var rndSoundEvent = AudioRandomization.GetEventToPlay(soundEventToPlay, out _rngIdx, _rngIdx, _rng);
			Fabric.EventManager.Instance.PostEvent(rndSoundEvent, Fabric.EventAction.PlaySound, parentTransform.gameObject);
		}

		_lastFireSoundFrame = TimeC.framesSinceSceneStart;
	}

	/// <summary>
	/// Plays the impact sound on a pooled audio object; no target and destructible structures
	/// produce no sound here.
	/// </summary>
	private void PlayImpactSound(TargetType targetType, bool hitSelf, Vector3 pos, InstantiatedCube hitCube)
	{
		if (targetType == TargetType.Nothing || TargetTypeUtil.IsDestructibleStructure(targetType))
		{
			return;
		}

		GameObject go = gameObjectPool.Use(ImpactAudioObjectName, 1, null, OnAudioPrefabInit);

		go.SetActive(true);

		//For the player who fires the weapon, pull the audio cue toward them by some amount.
		if (_ownerId == _playerTeamsContainer.localPlayerId && !TargetTypeUtil.IsEnvironment(targetType) && !hitSelf)
		{
			go.transform.position = Vector3.Lerp(pos, transform.position, 0.4f);
		}
		else
		{
			go.transform.position = pos;
		}

		if (hitSelf)
		{
			Fabric.EventManager.Instance.PostEvent(_effects.AudioImpactSelf, Fabric.EventAction.PlaySound, null, go);
		}
		else
		{
			switch (targetType)
			{
				// Player hits pick the shielded or normal cube event, using the feedback variant
				// when the spectated player fired, and set the pitch from modifiers; the shielded
				// pitch also varies randomly.
				case TargetType.Player:
					bool hasShields = (hitCube != null && hitCube.shields > 0);
					string eventNameToPlay;
					if (hasShields)
					{
						eventNameToPlay = !IsSpectatedPlayersWeapon() ? _effects.AudioImpactElectroplate : _effects.AudioImpactFeedbackElectroplate;
						Fabric.EventManager.Instance.PostEvent(eventNameToPlay, Fabric.EventAction.PlaySound, null, go);
						Fabric.EventManager.Instance.PostEvent(eventNameToPlay, Fabric.EventAction.SetPitch, Random.Range(0.98f, 1.0334f) * modifiers.GetModifierValue(_ownerId, ModifierAspect.MasteryEffects_VocationWeaponShieldImpactPitch), go);
					}
					else
					{
						eventNameToPlay = !IsSpectatedPlayersWeapon() ? _effects.AudioImpactCube : _effects.AudioImpactPlayerCube;
						Fabric.EventManager.Instance.PostEvent(eventNameToPlay, Fabric.EventAction.PlaySound, null, go);
						Fabric.EventManager.Instance.PostEvent(eventNameToPlay, Fabric.EventAction.SetPitch,
							   hitAudioPitch * modifiers.GetModifierValue(_ownerId, ModifierAspect.MasteryEffects_VocationWeaponImpactPitch), go);
					}
					break;

				case TargetType.FusionShield:
					Fabric.EventManager.Instance.PostEvent(_effects.AudioImpactFusionShield, Fabric.EventAction.PlaySound, null, go);
					Fabric.EventManager.Instance.PostEvent(_effects.AudioImpactFusionShield, Fabric.EventAction.SetPitch,
						1.1f, go);
					break;

				case TargetType.Environment:
					Fabric.EventManager.Instance.PostEvent(_effects.AudioImpactMiss, Fabric.EventAction.PlaySound, null, go);
					break;
			}
		}
	}

	#endregion Sounds

	#region Accuracy

	/// <summary>
	/// Spreads the aim direction by a random offset whose size follows a Gaussian sample and whose
	/// orientation is a random rotation about the input direction.
	/// </summary>
	protected override Vector3 CalculateProjectileAccuracy(Vector3 in_dir)
	{
		float r = MathUtility.RandomGausianDistribution();
		float angle = MathUtility.RandomRotation();

		float z;
		// A grounded local shooter uses 90% of the current accuracy with a 0.1° floor; everyone
		// else uses the full value with a 0.125° floor.
		if (_playerTeamsContainer.IsMe(_ownerId, TargetType.Player) && _machineGroundedTester.GetPlayerMachineGrounded(1f))
		{
			z = Mathf.Tan(Mathf.Max(.1f, _totalAccuracy) * (1 * .9f) * Mathf.Deg2Rad);
		}
		else
		{
			//Keep the spread sample from landing too close to the mean
			if (Mathf.Abs(r) < .025f)
			{
				r = .025f * Mathf.Sign(r);
			}
			z = Mathf.Tan(Mathf.Max(.125f, _totalAccuracy) * (1f) * Mathf.Deg2Rad);
		}

		// The offset length is z × r times the rotated vector's length; e.g. 2° accuracy while
		// grounded gives z = tan(1.8°) ≈ 0.0314 before r.
		var forward = NormalVector(in_dir);
		var acc_dir = Quaternion.AngleAxis(angle, in_dir) * forward;
		var v = z * r * acc_dir;

		var final_dir = (in_dir + v).normalized;

		return final_dir;
	}

	#endregion Accuracy

	/// <summary>
	/// Colour team 250 loads yellow variants into specialWeaponEffects, with ally and enemy fields
	/// sharing the same prefab; any other colour team resets them.
	/// </summary>
	public void OnMachineRecoloured(bool isEnemy, int colourTeamId)
	{
		if (colourTeamId == 250)
		{
			if (weaponStats.Level >= 11)
			{
				specialWeaponEffects.successfulImpactPrefab = AssetBundleContainer.LoadGameObject("Cannon_explosion_L6_YLW250", "YellowTeamContent");
				specialWeaponEffects.successfulImpactPrefab_E = specialWeaponEffects.successfulImpactPrefab;
			}
			else
			{
				specialWeaponEffects.successfulImpactPrefab = AssetBundleContainer.LoadGameObject("Cannon_explosion_L5_YLW250", "YellowTeamContent");
				specialWeaponEffects.successfulImpactPrefab_E = specialWeaponEffects.successfulImpactPrefab;
			}

			specialWeaponEffects._SuccessfulImpactShieldsPrefab = AssetBundleContainer.LoadGameObject("ShieldHit01_YLW", "YellowTeamContent");
			specialWeaponEffects._SuccessfulImpactShieldsPrefab_E = specialWeaponEffects._SuccessfulImpactShieldsPrefab;

			// One specific base tracer prefab has its own yellow version; otherwise the yellow
			// tracer is chosen by level.
			if (_weaponHitEffects.projectilePrefab.name == "Laser_Cannon_projectile_TX_C6")
			{
				specialWeaponEffects.projectilePrefab = AssetBundleContainer.LoadGameObject("SMG_T11_Projectile_YLW_C6", "YellowTeamContent");
			}
			else if (weaponStats.Level >= 11)
			{
				specialWeaponEffects.projectilePrefab = AssetBundleContainer.LoadGameObject("SMG_T11_Projectile_YLW", "YellowTeamContent");
			}
			else
			{
				specialWeaponEffects.projectilePrefab = AssetBundleContainer.LoadGameObject("SMG_T10_Projectile_YLW", "YellowTeamContent");
			}
			specialWeaponEffects.projectilePrefab_E = specialWeaponEffects.projectilePrefab;
		}
		else
		{
			specialWeaponEffects.Reset();
		}
	}
}
