/*
 * Implements a hitscan rail weapon on top of the shared weapon base. Construction scales recoil,
 * aim speed, range and damage once, and overclock levels later rescale damage, recoil and accuracy
 * recovery from the values stored then. Each shot runs FireWeapon, which casts a ray, asks the
 * damage propagator which cubes to damage and sends a reliable fire command on a hostile hit, or a
 * miss command in multiplayer otherwise. Both paths end in PerformFireEffect, which draws the
 * beam, impact particles, lights and sounds from objects preallocated in PreallocateEffectPools. A
 * charging or charged status effect sits at the muzzle, is hidden while zoomed, and the local
 * owner broadcasts its state while railGunState mirrors it.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using Fabric;
using System.Runtime.CompilerServices;
using Simulation;
using System;
using Console = Utility.Console;
using CustomClasses;
using Svelto.Command;

/// <summary>
/// Implements INotifyMachineRecoloured so that OnMachineRecoloured can swap impact prefabs and the
/// beam texture when the machine's colour team changes.
/// </summary>
internal class InternalRailGun : InternalBaseWeapon, INotifyMachineRecoloured
{
    /// <summary>
    /// Registered with this weapon in OnEnable and unregistered in OnDisable, both only once the
    /// weapon is initialised.
    /// </summary>
    [MarkForDisposal]
    private RailStateGraphicsV2 _railStateGraphics;
    /// <summary>
    /// Told through RailGunCharging when the local owner starts charging.
    /// </summary>
    [MarkForDisposal]
    private RailStateRemotePlayerManager _railStateManager;

    /// <summary>
    /// Shield-hit impact prefab for own-team effects, used by GetImpactPrefab when the hit cube has
    /// shields; FixEffects and OnMachineRecoloured may replace it by name.
    /// </summary>
    [MarkForDisposal]
    private GameObject _SuccessfulImpactElectroplatePrefab;
    /// <summary>
    /// Enemy-effect counterpart of the shield-hit prefab, picked when _useEnemyEffects is set.
    /// </summary>
    [MarkForDisposal]
    private GameObject _SuccessfulImpactElectroplatePrefab_E;
    [MarkForDisposal]
    private GameObject _ImpactSelfPrefab;
    /// <summary>
    /// Charging and charged prefabs are both preallocated with InitStatusEffect and played one at a
    /// time through StartStatusEffect.
    /// </summary>
    [MarkForDisposal]
    private GameObject _chargingPrefab;
    [MarkForDisposal]
    private GameObject _chargedPrefab;
    /// <summary>
    /// The status effect instance currently playing, or null when none is; StartStatusEffect always
    /// stops the previous one before taking a new one from the pool.
    /// </summary>
    [MarkForDisposal]
    private GameObject _statusEffect;
    /// <summary>
    /// Renderers of the current status effect, cached so zoom changes can toggle them without
    /// searching again; null whenever no effect is playing.
    /// </summary>
    [MarkForDisposal]
    private ParticleSystemRenderer[] _statusEffectRenderers;
    /// <summary>
    /// Snapshot of each renderer's enabled flag, taken when the array is first allocated or has to
    /// grow, and used to restore visibility after zooming out.
    /// </summary>
    [MarkForDisposal]
    private bool[] _rendererWasVisibleBeforeZooming;
    /// <summary>
    /// Set only through SetRailStateGraphics, to Charging, Charged or Idle, as the status effect
    /// starts or stops.
    /// </summary>
    [MarkForDisposal]
    public RailGunWeaponManager.RailGunState railGunState { get; private set; }
    /// <summary>
    /// Stays false until the first WeaponUpdate has completed.
    /// </summary>
    public bool started { get; private set; }
    internal bool isFirstChargedWeapon;

    private RaycastHit _rcHit;
    /// <summary>
    /// Base recovery times captured in InitialiseVariables, so LevelUp multiplies these instead of
    /// the previous level's values and repeated level-ups do not compound.
    /// </summary>
    private float _initialRepeatFireRecoveryTime;
    private float _initialMovementRecoveryTime;
    /// <summary>
    /// Passed to the damage propagator as the conduction factor for every shot.
    /// </summary>
    private float _electronivity = 0.8f;
    /// <summary>
    /// Damage actually dealt per shot, equal to DamageInflicted at construction and rescaled by
    /// LevelUp.
    /// </summary>
    private int _currentDamage;
    [MarkForDisposal]
    private Texture _customBeamTex;
    /// <summary>
    /// Recoil after the construction multipliers, the base that LevelUp scales from.
    /// </summary>
    private float _originalRecoilForce;

    /// <summary>
    /// Command and dependency are built on first use and reused for every later charge-state
    /// broadcast.
    /// </summary>
    [MarkForDisposal]
    private IInjectableCommand _cachedStateCommand;
    [MarkForDisposal]
    private RailGunChargeStateDependency _cachedStateDependency;

    /// <summary>
    /// Frame of the last impact effect, which limits impact effects and sounds to one per frame.
    /// </summary>
    private int _lastImpactFrame;

    /// <summary>
    /// The base receives the accessibility multipliers for rail camera shake before any of this
    /// weapon's own adjustments are made.
    /// </summary>
    internal InternalRailGun(RailStateGraphicsV2 railStateGraphics, RailStateRemotePlayerManager railStateManager, 
                             RailGun bw)
        : base(bw, Config.Current.Accessibility.RailShakeDurationMultiplier, 
                   Config.Current.Accessibility.RailShakeMagnitudeMultiplier)
    {
        _railStateGraphics = railStateGraphics;
        _railStateManager = railStateManager;

        // Must run before the shake adjustment below, because the added magnitude depends on
        // _currentDamage, which is set here.
        InitialiseVariables(bw);

        // Shake grows with damage: at 20000 damage the magnitude gains 0.2 + 0.0054 = 0.2054, and
        // at the boosted 33000 it gains 0.2 + 0.00891.
        _effects.CameraShakeDuration += 0.225f;
        _effects.CameraShakeMag += 0.2f + (0.000000270f * _currentDamage);
    }

    /// <summary>
    /// Applies one-off multipliers to the shared weapon stats; calling it twice would compound
    /// them.
    /// </summary>
    private void InitialiseVariables(RailGun bw)
    {
        _weaponHitEffects = bw.hitEffects;
        _SuccessfulImpactElectroplatePrefab = bw.SuccessfulImpactElectroplatePrefab;
        _SuccessfulImpactElectroplatePrefab_E = bw.SuccessfulImpactElectroplatePrefab_E;
        _ImpactSelfPrefab = bw.ImpactSelfPrefab;
        _chargingPrefab = bw.chargingPrefab;
        _chargedPrefab = bw.chargedPrefab;
        // Captured before any overclock level is applied, so later scaling starts from these
        // times.
        _initialMovementRecoveryTime = accuracy.MovementInAccuracyRecoveryTime;
        _initialRepeatFireRecoveryTime = accuracy.RepeatFireInAccuracyRecoveryTime;
        // Recoil is scaled by 1.34 for every rail, and weapons above 25000 damage get another 1.8,
        // for 2.412 in total.
        weaponStats.RecoilForce *= 1.34f;
        weaponStats.AimSpeed *= 1.5f;
        stopRotationDistance = 150f;
        if (weaponStats.DamageInflicted > 25000)
        { 
            weaponStats.RecoilForce *= 1.8f;
            // For heavy weapons damage is raised by 10% and floored, so 30000 becomes 33000.
            weaponStats.DamageInflicted = Mathf.FloorToInt(weaponStats.DamageInflicted * 1.1f);
            _effects.CameraShakeMag += 0.05f;
            _effects.CameraShakeDuration += 0.05f;
            stopRotationDistance += 10f;
        }
        verticalRotationMult = 1.67f;
        // Stored after all the multipliers, so LevelUp's recoil scaling starts from the boosted
        // value.
        _originalRecoilForce = weaponStats.RecoilForce;
        _currentDamage = weaponStats.DamageInflicted;

        // The ray range is cut to 74%, so a range of 1000 becomes 740 for GetHitResult.
        weaponStats.ProjectileRange *= 0.74f;
    }

    /// <summary>
    /// Runs the base fix first, then always replaces the ground impact prefab and swaps specific
    /// default prefabs, matched by exact name, for ones loaded from the "eff" bundle; prefabs with
    /// other names are kept.
    /// </summary>
    protected override void FixEffects()
    {
        base.FixEffects();

        _weaponHitEffects.impactPrefab = AssetBundleContainer.LoadGameObject("RC15_GroundImpact_Large", "eff");

        if (_SuccessfulImpactElectroplatePrefab.name == "ShieldHit01")
        {
            _SuccessfulImpactElectroplatePrefab = AssetBundleContainer.LoadGameObject("ShieldHit01_New", "eff");
        }

        if (_SuccessfulImpactElectroplatePrefab_E.name == "ShieldHit01_E")
        {
            _SuccessfulImpactElectroplatePrefab_E = AssetBundleContainer.LoadGameObject("ShieldHit01_New_E", "eff");
        }


        if (_weaponHitEffects.successfulImpactPrefab.name == "Rail_exposion_L5")
        {
            _weaponHitEffects.successfulImpactPrefab = AssetBundleContainer.LoadGameObject("Rail_explosion_L5_NEW", "eff");
        }


        if (_weaponHitEffects.successfulImpactPrefab_E.name == "Rail_exposion_L5_E")
        {
            _weaponHitEffects.successfulImpactPrefab_E = AssetBundleContainer.LoadGameObject("Rail_explosion_L5_NEW_E", "eff");
        }

    }

    /// <summary>
    /// Resolves the owning player from the machine board and records whether that player is the
    /// local one before base.Start runs; _isLocalPlayerWeapon later drives light distances and
    /// impact-effect culling.
    /// </summary>
    internal void Start(RailGun bw)
    {
        Transform trans = bw.transform;
        GameObject parent = GameUtility.GetMachineBoard(trans);  
        _ownerId = _machineRootContainer.GetPlayerFromRoot(TargetType.Player, parent);
        _isLocalPlayerWeapon = _playerTeamsContainer.IsMe(_ownerId, TargetType.Player);

        base.Start(bw);
    }

    /// <summary>
    /// Scales from stored values rather than the current ones. For railgunDamage 1.2, damage
    /// becomes floor(1.2 × DamageInflicted) and recoil is multiplied by clamp(1.1748, 1, 1.5) =
    /// 1.1748; at 1.0 the factor 0.979 clamps up to 1.0, and at 1.6 the 1.5664 clamps down to 1.5.
    /// </summary>
    internal override void LevelUp(OverclockerLevelData levelData)
    {
        float rate = levelData.railgunAccuracyRecovery;
        accuracy.MovementInAccuracyRecoveryTime = rate * _initialMovementRecoveryTime;
        accuracy.RepeatFireInAccuracyRecoveryTime = rate * _initialRepeatFireRecoveryTime;

        // DamageInflicted already includes the heavy-weapon 10% boost from construction.
        _currentDamage = Mathf.FloorToInt(levelData.railgunDamage * weaponStats.DamageInflicted);

        weaponStats.RecoilForce = _originalRecoilForce * Mathf.Clamp(levelData.railgunDamage * .979f, 1.0f, 1.5f);

        float value = levelData.railgunDamage - 1.0f;
        _electronivity = 0.8f - (value * 0.0f);
    }

    /// <summary>
    /// Registration is skipped until the weapon is initialised, matching the guard in OnDisable.
    /// </summary>
    internal override void OnEnable()
    {
        base.OnEnable();

        if (_isInitialized)
        {
            _railStateGraphics.RegisterWeapon(this, _ownerId);
        }
    }

    /// <summary>
    /// After the base handles the zoom, the status effect renderers are hidden or restored to
    /// match.
    /// </summary>
    internal override void ZoomChanged(ZoomType zoomType, float zoomAmount)
    {
        base.ZoomChanged(zoomType, zoomAmount);

        RefreshStatusEffectVisibility();
    }

    /// <summary>
    /// Preallocates one object per prefab for the team-appropriate set. Protonium and fusion shield
    /// hit effects are preallocated only in multiplayer battle-arena modes, while both shield-hit
    /// variants, the self-hit, the status effects and the numbered audio pool are always
    /// preallocated.
    /// </summary>
    internal override void PreallocateEffectPools()
    {
        base.PreallocateEffectPools();

        if (_useEnemyEffects)
        {
            gameObjectPool.Preallocate(_weaponHitEffects.projectilePrefab_E, 1, AddRecycleOnInitWOParticles);
            gameObjectPool.Preallocate(_weaponHitEffects.successfulImpactPrefab_E, 1, AddRecycleOnInit);
            if (WorldSwitching.IsMultiplayer() && GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
            {
                gameObjectPool.Preallocate(_weaponHitEffects.protoniumHitPrefab_E, 1, AddRecycleOnInit);
                gameObjectPool.Preallocate(_weaponHitEffects.fusionShieldHitPrefab_E, 1, AddRecycleOnInit);
            }
        }
        else
        {
            gameObjectPool.Preallocate(_weaponHitEffects.projectilePrefab, 1, AddRecycleOnInitWOParticles);
            gameObjectPool.Preallocate(_weaponHitEffects.successfulImpactPrefab, 1, AddRecycleOnInit);
            if (WorldSwitching.IsMultiplayer() && GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
            {
                gameObjectPool.Preallocate(_weaponHitEffects.protoniumHitPrefab, 1, AddRecycleOnInit);
                gameObjectPool.Preallocate(_weaponHitEffects.fusionShieldHitPrefab, 1, AddRecycleOnInit);
            }
        }
        gameObjectPool.Preallocate(_weaponHitEffects.impactPrefab, 1, AddRecycleOnInit);
        gameObjectPool.Preallocate(_SuccessfulImpactElectroplatePrefab, 1, AddRecycleOnInit);
        gameObjectPool.Preallocate(_SuccessfulImpactElectroplatePrefab_E, 1, AddRecycleOnInit);
        gameObjectPool.Preallocate(_ImpactSelfPrefab, 1, AddRecycleOnInit);
        gameObjectPool.Preallocate(ImpactAudioObjectName, 1, 1, onAudioPrefabInit);
        gameObjectPool.Preallocate(_chargingPrefab, 1, InitStatusEffect);
        gameObjectPool.Preallocate(_chargedPrefab, 1, InitStatusEffect);
    }

    /// <summary>
    /// Pool init callback for status effects: it moves every particle object onto the MCUBES layer,
    /// then registers recycling without counting toward the particle budget.
    /// </summary>
    protected void InitStatusEffect(GameObject go)
    {
        foreach (ParticleSystem obj in go.GetComponentsInChildren<ParticleSystem>())
        {
            obj.gameObject.layer = GameLayers.MCUBES;
        }
        AddRecycleOnInitDontCount(go);
    }

    /// <summary>
    /// Returns the point one third of the way from the vertical pivot to the muzzle; with the pivot
    /// at 0 and the muzzle at 3 on one axis it gives 1.002.
    /// </summary>
    internal Vector3 GetRayPosition(Vector3 muzzlePos)
    {
        return Vector3.Lerp(_VerticalTransform.position, muzzlePos, 0.334f);
    }

    protected override void FireWeapon()
    {
        Vector3 muzzlePos = GetMuzzlePosition();
        // Spread is applied to the firing direction before the ray is cast, so hit detection and
        // the visible beam share the deviated direction.
        Vector3 fireDir = CalculateProjectileAccuracy(_firingDirection);

        WeaponRaycastUtility.HitResult hitResult = new WeaponRaycastUtility.HitResult();
        // The ray starts between the pivot and the muzzle rather than at the muzzle itself.
        bool hits = GetHitResult(_ownerId, GetRayPosition(muzzlePos), fireDir, ref hitResult);
        
        // A hit is hostile only for another team's player or the enemy's base or fusion tower;
        // self, ally and own-base hits fall to the miss path.
        hitLastFrame = (hitResult.targetType == TargetType.Player && !hitResult.hitSelf && !hitResult.hitAlly) ||
                       ((hitResult.targetType == TargetType.TeamBase) && hitResult.hitOwnBase == false) ||
                       ((hitResult.targetType == TargetType.FusionTower) && hitResult.hitOwnBase == false);
  
        Vector3 hitPos = hitResult.hitPoint;
        InstantiatedCube hitCube = null;

        if(hitLastFrame)
        {
            // Map and rigidbody belong to the hit target, looked up by its type and id, and the
            // grid cell from the ray selects the exact cube.
            IMachineMap map = _machineManager.GetMachineMap(hitResult.targetType, hitResult.hitTargetId);
            Rigidbody rigidbody = _rigidbodyDataContainer.GetRigidBodyData(hitResult.targetType, hitResult.hitTargetId);
            hitCube = MachineUtility.GetCubeAtGridPosition(hitResult.gridHit.hitGridPos, map);
            Vector3 hitEffectOffset = GetHitEffectOffset(hitResult, rigidbody);
            
            if (hitLastFrame)
            {
                lastFrameHitCube = hitCube;
            }

            // The shooter's team selects which protonivity value scales the protonium damage.
            int targetTeam = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);
            // Damage is _currentDamage times two modifier values from the shooter, floored; for
            // example 10000 × 1.1 × 1.0 gives 11000. Protonium scaling is multiplied by 1.287 and
            // the team's protonivity.
            DestructionGroup hitInfo = _damagePropagator.GetProposedDamage(hitResult.hitTargetId,
                                                                   hitCube,
                                                                   Mathf.FloorToInt((_currentDamage * 
                                                                               (modifiers.GetModifierValue(_ownerId, 110000) *
                                                                                modifiers.GetModifierValue(_ownerId, 113000)))),
                                                                   weaponStats.DamageRatioPassedToChasis,
                                                                   weaponStats.DamageRatioConducted,
                                                                   _electronivity,
                                                                   weaponStats.ProtoniumDamageScale * 1.287f *
                                                                   _gameStats.GetProtonivityForTeam(hitResult.targetType, targetTeam),
                                                                   map,
                                                                   rigidbody,
                                                                   hitResult.targetType);

            // Filled by the propagator with every cube that receives damage from this shot.
            List<HitCubeInfo> propagatedHitInfo = new List<HitCubeInfo>();
            _damagePropagator.GenerateDestructionGroupHitInfo(hitResult.hitTargetId,
                                                              hitInfo,
                                                              ref propagatedHitInfo,
                                                              map);

            // A fire command is sent only when propagation yields at least one cube; a hostile hit
            // yielding none sends neither a fire nor a miss command.
            if(propagatedHitInfo.Count > 0)
            {
                WeaponFireDependency fireDependency =
                   new WeaponFireDependency(GetMuzzlePosition(),
                                          hitResult.hitPoint,
                                          hitEffectOffset,
                                          _ownerId,
                                          _machineId,
                                          gridPos,
                                          propagatedHitInfo,
                                          NetworkTime.FloatTime);

                // Sent reliably so the damage reaches the server and other clients.
                SendFireCommand(hitResult.targetType, fireDependency, Riptide.MessageSendMode.Reliable);
            }
        }
        // Send miss command if in multiplayer.
        else if(WorldSwitching.IsMultiplayer())
        {
            // The flag passed below is true for self, ally and own-base hits.
            BroadcastMissClientCommand missCommand = _commandFactory.Build<BroadcastMissClientCommand>();
            missCommand.Populate(hitResult.hitPoint,
                                 hits,
                                 this,
                                 _ownerId,
                                 _machineId,
                                 hitResult.hitSelf || hitResult.hitAlly || hitResult.hitOwnBase, // need base hits to not show up on multiplayer
                                 hitResult.targetType,
                                 hitResult.normal);
            missCommand.Execute();        
        }

        // Local effects play for every shot, hit or miss; recoil is always applied, while camera
        // shake applies only when this weapon belongs to the spectated player.
        PerformFireEffect(hitResult, muzzlePos, true, IsSpectatedPlayersWeapon(), hitCube, hits, hitResult.targetType, _cameraHelper.GetDistanceFromMachine(TargetType.Player, _ownerId, true));
        BaseFireWeapon(_ownerId);
    }

    // Accuracy calculation override
    protected override Vector3 CalculateProjectileAccuracy(Vector3 in_dir)
    {
        // The deviation is a Gaussian sample times the tangent of the spread angle, in a randomly
        // rotated direction perpendicular to the aim.
        float accRand = MathUtility.RandomGausianDistribution();
        float rotationRand = MathUtility.RandomRotation();
        float localPlayerAccuracyModifier = 1.0f;

        // The local player's weapon fires with no spread while its machine counts as grounded
        // under the 0.5 test.
        if(_playerTeamsContainer.IsMe(_ownerId, TargetType.Player) && 
           _machineGroundedTester.GetPlayerMachineGrounded(0.5f))
        {
            accRand = 0.0f;
            localPlayerAccuracyModifier = 0.0f;
        }
        // This is to make it harder to shoot in the center.
        else if(Mathf.Abs(accRand) < 0.1f)
        {
            // Samples below 0.1 in magnitude are pushed out to ±0.1; Mathf.Sign returns 1 for 0,
            // so a zero sample becomes 0.1.
            accRand = 0.1f * Mathf.Sign(accRand);
        }

        // With _totalAccuracy at 2 degrees, tan(2.5°) ≈ 0.0437, so a sample of 0.1 offsets the
        // direction by about 0.0044, roughly a quarter degree.
        float worldMag    = Mathf.Tan(_totalAccuracy * 1.25f * Mathf.Deg2Rad * localPlayerAccuracyModifier);
        Vector3 normalDir = NormalVector(in_dir);
        // Turning the perpendicular by a random angle around the aim picks where on the spread
        // cone the offset lands.
        Vector3 rotDir    = Quaternion.AngleAxis(rotationRand, in_dir) * normalDir;

        Vector3 randomV = worldMag * accRand * rotDir;
        return (in_dir + randomV).normalized;
    }

    /// <summary>
    /// Returns the hit point relative to the hit cube's world centre; FireWeapon passes it in the
    /// fire dependency.
    /// </summary>
    private Vector3 GetHitEffectOffset(WeaponRaycastUtility.HitResult hitResult, Rigidbody rigidBody)
    {
        Vector3 worldCubePosition = GridScaleUtility.GetCubeWorldPosition(hitResult.gridHit.hitGridPos, rigidBody, hitResult.targetType);
        Vector3 hitEffectOffset = hitResult.hitPoint - worldCubePosition;
        return hitEffectOffset;
    }

    /// <summary>
    /// Builds the ray from the shortened ProjectileRange and casts it while ignoring this weapon's
    /// own occupied cells; shots from a non-enemy team test against the enemy fusion shield tag,
    /// and enemy shots against the ally tag.
    /// </summary>
    private bool GetHitResult(int firingPlayer, Vector3 launchPosition, Vector3 direction, ref WeaponRaycastUtility.HitResult hitResult)
    {
        WeaponRaycastUtility.Ray ray = new WeaponRaycastUtility.Ray();
        ray.startPosition = launchPosition;
        ray.direction = direction;
        ray.range = weaponStats.ProjectileRange;

        WeaponRaycastUtility.Parameters parameters = new WeaponRaycastUtility.Parameters();
        parameters.machineRootContainer = _machineRootContainer;
        parameters.playerTeamsContainer = _playerTeamsContainer;
        parameters.machineManager = _machineManager;
        parameters.fusionShieldTag = !_isEnemyTeam ? WeaponRaycastUtility.ENEMY_FUSION_SHIELD_TAG : WeaponRaycastUtility.ALLY_FUSION_SHIELD_TAG;
        parameters.shooterId = _ownerId;
        parameters.ignoredSelfCells = occupiedCells;

        return WeaponRaycastUtility.RaycastWeaponHit(ray, parameters, ref hitResult);
    }

    private bool IsMyTeam(int hitPlayerId)
    {
        return _playerTeamsContainer.GetPlayerTeam(TargetType.Player, hitPlayerId) == _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);
    }

    /// <summary>
    /// Pool init for beams: each starts inactive and recycles itself, and it counts toward the
    /// particle budget only when low quality is on.
    /// </summary>
    private void AddRecycleOnInitWOParticles(GameObject go)
    {
        go.SetActive(false);
        AutoRecycleBehaviour autoRecycle = go.AddComponent<AutoRecycleBehaviour>();
        autoRecycle.SetPool(gameObjectPool);

        if (ParticleTracker.IsLowQuality)
        {
            go.AddComponent<CountAsParticle>();
        }
    }

    /// <summary>
    /// Audio objects switch themselves off after 3 seconds and recycle into numbered pool 1,
    /// matching the pool number used in preallocation and in PlayImpactSound.
    /// </summary>
    private void onAudioPrefabInit(GameObject go)
    {
        go.SetActive(false);
        DisableAfterTime timer = go.AddComponent<DisableAfterTime>();
        timer.life = 3f;
        AutoRecycleBehaviour autoRecycle = go.AddComponent<AutoRecycleBehaviour>();
        autoRecycle.SetNumberedPool(gameObjectPool, 1);
    }

    /// <summary>
    /// Rebuilds a hit result from plain flags, where toTarget is the vector from the muzzle to the
    /// hit point. hitAlly and hitOwnBase keep their default false, so impact choices here depend
    /// only on hitSelf.
    /// </summary>
    internal void PerformFireEffect(bool hitACube, bool hitAnything, bool hitSelf, 
                                    Vector3 hitNormal, Vector3 toTarget, bool recoil,
                                    InstantiatedCube hitcube, TargetType targetType, float shooterDistToCamera)
    {
        Vector3 muzzlePos = GetMuzzlePosition();
        WeaponRaycastUtility.HitResult hitResult = new WeaponRaycastUtility.HitResult();
        hitResult.hitSelf = hitSelf;
        hitResult.normal = hitNormal;
        hitResult.hitPoint = muzzlePos + toTarget;
        hitResult.targetType = targetType;

        PerformFireEffect(hitResult,
                          muzzlePos,
                          recoil, 
                          IsSpectatedPlayersWeapon(),
                          hitcube, 
                          hitAnything,
                          targetType,
                          shooterDistToCamera);
    }

    /// <summary>
    /// Works from cheapest to costliest: impact sound or effect, then beam, recoil and shake, then
    /// firing sound, muzzle flash and protonium effect, each gated by distance or state.
    /// </summary>
    private void PerformFireEffect(WeaponRaycastUtility.HitResult hitResult, 
                                   Vector3 launchPosition,
                                   bool recoil,
                                   bool camShake, 
                                   InstantiatedCube hitCube,
                                   bool hitSomething, 
                                   TargetType targetType,
                                   float shooterDistanceToCamera)
    {
        // A Nothing target is always treated as a miss, whatever the caller passed.
        if(targetType == TargetType.Nothing)
        {
            hitSomething = false;
        }

        // Beyond render distance only the impact sound plays; there is no beam, recoil, shake or
        // muzzle flash.
        if(IsOutOfRenderDistance(hitResult.hitPoint))
        {
            PlayImpactSound(hitResult, hitCube, hitSomething);
            return;
        }

        float hitPointDistToCamera = _cameraHelper.GetDistanceFromPoint(hitResult.hitPoint, true, 4f);

        // Several shots landing in one frame produce only one impact effect and sound.
        if(_lastImpactFrame != TimeC.framesSinceSceneStart)
        {
            // The local player's weapon always shows impacts, while others show them only within
            // the particle budget and closer than 200 units to the camera.
            if(_isLocalPlayerWeapon || (ParticleTracker.InBounds() && (hitPointDistToCamera < 200.0f)))
            {
                PlayImpactEffect(hitResult, hitCube, hitSomething);
            }
            PlayImpactSound(hitResult, hitCube, hitSomething);
            _lastImpactFrame = TimeC.framesSinceSceneStart;
        }

       

        // The beam is drawn for every shot that reaches this point, in enemy or own colours.
        GameObject projectile = _useEnemyEffects ? gameObjectPool.Use(_weaponHitEffects.projectilePrefab_E, null, this.AddRecycleOnInitWOParticles) :
                                                   gameObjectPool.Use(_weaponHitEffects.projectilePrefab, null, this.AddRecycleOnInitWOParticles);

        projectile.SetActive(true);
        RailGunProjectile projectileScript = GlobalCache.GetProjectile<RailGunProjectile>(projectile);

        if (projectileScript != null)
        {
            if (_customBeamTex == null)
            {
                projectileScript.ResetBeamTexture();
            }
            else
            {
                projectileScript.SetCustomBeamTexture(_customBeamTex);
            }

            // The beam spans from the launch position to the hit point.
            projectileScript.Fire(launchPosition, hitResult.hitPoint);
        }

        if (recoil)
        {
            ApplyRecoil();
        }
        if(camShake)
        {
            ApplyCameraShake();
        }

        // An inactive weapon object skips the firing sound, muzzle flash and protonium effect,
        // although recoil and shake have already been applied.
        if(!transform.gameObject.activeInHierarchy)
        {
            return;
        }

        // The firing sound and muzzle flash play only when the shooter is within 300 units of the
        // camera.
        if (shooterDistanceToCamera < 300f)
        {
            PlayFiringSound();
            InstantiateMuzzleFlash(shooterDistanceToCamera, Vector3.zero);
        }

        // Fusion tower hits always spawn the protonium effect, but base hits do so only within 100
        // units of the camera.
        bool hitHostile = (targetType == TargetType.FusionTower) || (targetType == TargetType.TeamBase && hitPointDistToCamera < 100f);
        if(hitHostile)
        {
            // Despite the names, these are the shooter's own team and that team's protonivity.
            int randomTeam = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);
            float randomProtonivity = _gameStats.GetProtonivityForTeam(TargetType.FusionTower, randomTeam);

            // The small random offset keeps repeated hits from stacking at one point.
            ProtonivityHitEffects.TrySpawn(ProtonivityHitType.Large,
                                            randomProtonivity,
                                            randomTeam,
                                            hitResult.hitPoint + UnityEngine.Random.insideUnitSphere * 0.1f,
                                            Quaternion.identity);
        }
    }

    /// <summary>
    /// Distance passed to BlinkingLights.StartLight: -1 for the local player's weapon, 200 for the
    /// others; the ground variant uses 100.
    /// </summary>
    private float GetLightDistance()
    {
        return _isLocalPlayerWeapon ? -1.0f : 200.0f;
    }
    private float GetLightGroundDistance()
    {
        return _isLocalPlayerWeapon ? -1.0f : 100.0f;
    }
  
    /// <summary>
    /// Plays the impact prefab, any special target effect and, when lighting settings allow, an
    /// impact light; self and ally hits never get a light.
    /// </summary>
    private void PlayImpactEffect(WeaponRaycastUtility.HitResult hitResult, InstantiatedCube hitCubeInstance, bool hitSomething)
    {
        bool hitCube = LayerToTargetType.IsTargetDestructible(hitResult.targetType);
        Quaternion impactRotation = Quaternion.LookRotation(hitResult.normal);

        bool useShieldEffect;
        GameObject impactProjectile = GetImpactPrefab(hitCube,
                                                      hitSomething,
                                                      hitResult.hitSelf || hitResult.hitAlly || hitResult.hitOwnBase,
                                                      hitCubeInstance,
                                                      hitResult.targetType, out useShieldEffect);
        if (impactProjectile != null)
        {
            // Impacts on destructible targets or shields are turned to face the railgun; other
            // impacts follow the surface normal.
            StartImpactParticleAt(impactProjectile, hitResult.hitPoint, impactRotation, hitCube || useShieldEffect);
        }

        GameObject particle = GetSpecialHitEffect(hitResult.targetType, _useEnemyEffects);
        PlayParticleEffect(hitResult.hitPoint, impactRotation, particle);

        if(hitResult.targetType != TargetType.Nothing &&
           hitResult.hitSelf == false &&
           hitResult.hitAlly == false &&
           Config.Current.Graphics.Lighting.RailImpactLights && 
           Config.Current.Graphics.Lighting.ValidateQualityForWeaponImp())
        {
            BlinkingLightBehaviour blinkingLight;
            // Hostile targets get the brighter light placed 0.11 from the surface, and everything
            // else, own base included, gets the ground light 0.25 off.
            if(hitResult.hitOwnBase == false &&
              (hitResult.targetType == TargetType.Player ||
               hitResult.targetType == TargetType.FusionTower ||
               hitResult.targetType == TargetType.TeamBase ||
               hitResult.targetType == TargetType.FusionShield))
            {
                BlinkingLights.StartLight(hitResult.hitPoint + hitResult.normal * 0.11f, UpdateImpactLight,
                                          GetLightDistance(), out blinkingLight, InitImpactLight);
            }
            else
            {
                BlinkingLights.StartLight(hitResult.hitPoint + hitResult.normal * 0.25f, UpdateImpactLightGround,
                                          GetLightGroundDistance(), out blinkingLight, InitImpactLight);
            }
        }
    }

    /// <summary>
    /// Colours the light for the shooter's team, then blends it a third of the way toward white.
    /// </summary>
    private void InitImpactLight(Light light)
    {
        TeamColourUtility.ColourLight(_playerTeamsContainer.IsOnEnemyTeam(TargetType.Player, _ownerId),
                                      light, _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId));
        light.color = Color.Lerp(light.color, Color.white, 0.33f);
    }

    /// <summary>
    /// Fades linearly over 0.667 of lifetime; at 0.333 the curve is about 0.5, giving intensity
    /// about 18.8 and range about 6.25. The light is switched off once the curve goes negative.
    /// </summary>
    private void UpdateImpactLight(Light light, float lifeTime, float deltaSec)
    {
        float curve = 1.0f - lifeTime / 0.667f;
        light.intensity = 37.5f * curve;
        light.range = 37.5f / 3.0f * curve;

        if(curve < 0.0f)
        {
            light.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same fade as the target light at lower strength: at lifetime 0.333, intensity is about 12.5
    /// and range about 3.3.
    /// </summary>
    private void UpdateImpactLightGround(Light light, float lifeTime, float deltaSec)
    {
        float curve = 1.0f - lifeTime / 0.667f;
        light.intensity = 75.0f / 3.0f * curve;
        light.range = 6.667f * curve;

        if(curve < 0.0f)
        {
            light.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A null prefab plays nothing, so targets with no special effect are skipped.
    /// </summary>
    private void PlayParticleEffect(Vector3 hitPosition, Quaternion effectRotation, GameObject particlePrefab)
    {
        if (particlePrefab != null)
        {
            GameObject particle = gameObjectPool.Use(particlePrefab, null, this.AddRecycleOnInit);
            particle.SetActive(true);
            particle.transform.position = hitPosition;
            particle.transform.rotation = effectRotation;
            particle.particleSystem.Play(true);
        }
    }

    /// <summary>
    /// hitSelf here covers self, ally and own-base hits. At quality level 0, environment and self
    /// hits get no impact effect; a destructible cube with shields above zero sets hitShields and
    /// uses the shield-hit prefab; self hits use the self-impact prefab.
    /// </summary>
    private GameObject GetImpactPrefab(bool hitCube, bool hit, bool hitSelf, InstantiatedCube hitCubeInstance, TargetType targetType, out bool hitShields)
    {
        hitShields = false;

        if (qualityLevel == 0 && (targetType == TargetType.Environment || hitSelf))
        {
            return null;
        }
        else if (hitSelf == false)
        {
            if (hitCube && hitCubeInstance != null && hitCubeInstance.shields > 0)
            {
                hitShields = true;
            }

            if (_useEnemyEffects)
            {
                return hitShields ? _SuccessfulImpactElectroplatePrefab_E : GetHitEffect(targetType, _useEnemyEffects);
            }
            else
            {
                return hitShields ? _SuccessfulImpactElectroplatePrefab : GetHitEffect(targetType, _useEnemyEffects);
            }
        }
        else
        {
            return _ImpactSelfPrefab;
        }
    }

    /// <summary>
    /// When facing the railgun, the effect's up axis points along the line from this weapon to the
    /// hit point instead of using the given rotation.
    /// </summary>
    private void StartImpactParticleAt(GameObject impactParticlePrefab, Vector3 hitPosition, Quaternion quat, bool effectFacesRailgun)
    {
        GameObject impactProjectile = gameObjectPool.Use (impactParticlePrefab, null, this.AddRecycleOnInit);
        impactProjectile.SetActive(true);

        if (effectFacesRailgun)
        {
            Transform obj = impactProjectile.transform;
            obj.position = hitPosition;
            obj.up = (hitPosition - transform.position).normalized;
        }
        else
        {
            SetTransform(impactProjectile.transform, hitPosition, quat);
        }

        impactProjectile.particleSystem.Play(true);
    }

    /// <summary>
    /// Plays the effect first, then broadcasts and records the state; StartChargedEffect follows
    /// the same order.
    /// </summary>
    internal void StartChargingEffect()
    {
        StartStatusEffect(_chargingPrefab);

        SendChargeStateIfOwnerIsMe(RailGunWeaponManager.RailGunState.Charging);
        SetRailStateGraphics(RailGunWeaponManager.RailGunState.Charging);
    }

    internal void StartChargedEffect()
    {
        StartStatusEffect(_chargedPrefab);

        SendChargeStateIfOwnerIsMe(RailGunWeaponManager.RailGunState.Charged);
        SetRailStateGraphics(RailGunWeaponManager.RailGunState.Charged);
    }

    private void StartStatusEffect(GameObject effectPrefab)
    {
        // The previous effect is released without broadcasting Idle, so the new state is the only
        // one sent.
        StopStatusEffect(false);

        _statusEffect = gameObjectPool.Use(effectPrefab, null, InitStatusEffect);
        _statusEffect.SetActive(true);
        // Parented to the muzzle flash point so the effect follows the weapon.
        _statusEffect.transform.parent = _effects.MuzzleFlashLocation;
        _statusEffect.transform.localPosition = Vector3.zero;
        _statusEffect.transform.localRotation = Quaternion.identity;

        ParticleSystem particleSystem = GlobalCache.GetEffect<ParticleSystem>(_statusEffect);
        
        if(particleSystem == null) {
            // Without a particle system the renderers are not cached, so zoom refreshes leave this
            // effect alone.
            return;
        }

        particleSystem.Play(true);

        // Colouring failures are logged and not rethrown, so renderer capture and zoom handling
        // still run.
        try 
        {
            TeamColourUtility.ColourParticles(_playerTeamsContainer.IsOnEnemyTeam(TargetType.Player, _ownerId),
                                              _statusEffect, _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId),
                                              3.0f);
        } 
        catch (Exception exception) 
        {
            Console.LogError(exception);
        }

        _statusEffectRenderers = _statusEffect.GetComponentsInChildren<ParticleSystemRenderer>();
        // The snapshot is taken only when the array is missing or too short, so a reused array
        // keeps the flags from its first capture.
        if (_rendererWasVisibleBeforeZooming == null || _rendererWasVisibleBeforeZooming.Length < _statusEffectRenderers.Length)
        {
            _rendererWasVisibleBeforeZooming = new bool[_statusEffectRenderers.Length];
            for (int i = 0; i < _statusEffectRenderers.Length; i++)
            {
                _rendererWasVisibleBeforeZooming[i] = _statusEffectRenderers[i].enabled;
            }
        }

        // Applies the current zoom state at once, so an effect started while zoomed stays hidden.
        RefreshStatusEffectVisibility();
    }

    /// <summary>
    /// Deactivates and unparents the current effect so the pool can reuse it. Unless sendChange is
    /// false, it also broadcasts Idle and records it locally.
    /// </summary>
    internal void StopStatusEffect(bool sendChange = true)
    {
        if (_statusEffect != null)
        {
            _statusEffect.particleSystem.Stop();
            _statusEffect.SetActive(false);
            _statusEffect.transform.parent = null;
            _statusEffect = null;
            _statusEffectRenderers = null;
        }

        if (sendChange)
        {
            SendChargeStateIfOwnerIsMe(RailGunWeaponManager.RailGunState.Idle);
            SetRailStateGraphics(RailGunWeaponManager.RailGunState.Idle);
        }
    }

    /// <summary>
    /// While zoomed, every status renderer is hidden; otherwise each renderer gets its snapshot
    /// flag back, and any beyond the snapshot length stay hidden.
    /// </summary>
    private void RefreshStatusEffectVisibility()
    {
        if (_statusEffectRenderers == null)
        {
            return;
        }

        if (_zoomed)
        {
            for (int i = 0; i < _statusEffectRenderers.Length; i++)
            {
                _statusEffectRenderers[i].enabled = false;
            }
        }
        else
        {
            for (int i = 0; i < _statusEffectRenderers.Length; i++)
            {
                if (_rendererWasVisibleBeforeZooming.Length > i)
                {
                    _statusEffectRenderers[i].enabled = _rendererWasVisibleBeforeZooming[i];
                }
                else
                {
                    _statusEffectRenderers[i].enabled = false;
                }
            }
        }

    }

    #region PRIVATE_UTILITIES

    private static void SetTransform(Transform t, Vector3 pos, Quaternion rot)
    {
        t.position = pos;
        t.rotation = rot;
    }

    /// <summary>
    /// Runs the base update, then executes a queued fire command at most once per update.
    /// </summary>
    public override void WeaponUpdate(float deltaTime)
    {
        base.WeaponUpdate(deltaTime);

        UpdateFiring();

        started = true;
    }

    private void UpdateFiring()
    {
        if (fireQueued)
        {
            fireQueued = false;
            fireCommand.Execute();
        }
    }

    private void PlayFiringSound()
    {
        Fabric.EventManager.Instance.PostEvent(_effects.AudioFire, EventAction.PlaySound, null, transform.gameObject);
    }

    /// <summary>
    /// Places and plays the impact sound on a pooled audio object. For the spectated player's
    /// hostile non-environment hits, the sound is moved 80% of the way toward the weapon, so a hit
    /// 100 units away is heard 20 units from the gun.
    /// </summary>
    private void PlayImpactSound(WeaponRaycastUtility.HitResult hitResult, InstantiatedCube hitCube, bool hitAnything)
    {
        bool playersWeapon = IsSpectatedPlayersWeapon();
        GameObject impactAudio = gameObjectPool.Use(ImpactAudioObjectName, 1, null, onAudioPrefabInit);
        impactAudio.SetActive(true);

        bool hitSelfish = hitResult.hitSelf || hitResult.hitAlly || hitResult.hitOwnBase;
        if (playersWeapon && hitResult.targetType != TargetType.Environment && !hitSelfish)
        {
            impactAudio.transform.position = Vector3.Lerp(hitResult.hitPoint, transform.position, 0.8f);
        }
        else
        {
            impactAudio.transform.position = hitResult.hitPoint;
        }

        // Self, ally and own-base hits play the level 1 hit when the configured cube sound is the
        // L1 event and the L2 event otherwise, plus an optional quieter alternative on environment
        // hits, then stop.
        if (hitSelfish)
        {
            if (Config.Current.Misc.UseAlternativeRailGroundHitSound && hitResult.targetType == TargetType.Environment) 
            {
                string eventName = AudioFabricEvent.Name(AudioFabricGameEvents.ProtoniumCubeHit);
                Fabric.EventManager.Instance.PostEvent(eventName, EventAction.PlaySound, null, impactAudio);
                Fabric.EventManager.Instance.PostEvent(eventName, EventAction.SetVolume, 0.2261f, impactAudio);
            }

            if (_effects.AudioImpactCube == "RailCannonHitL1")
            {
                Fabric.EventManager.Instance.PostEvent("RailCannonHitL1", EventAction.PlaySound, null, impactAudio);
            }
            else//L2 //L4 //L5
            {
                Fabric.EventManager.Instance.PostEvent("RailCannonHitL2", EventAction.PlaySound, null, impactAudio);
            }
            return;

        }
        if (LayerToTargetType.IsTargetDestructible(hitResult.targetType))
        {
            bool hitShields = hitCube != null && hitCube.shields > 0;
            if (hitShields)
            {
                string impactSound = playersWeapon ? _effects.AudioImpactFeedbackElectroplate : _effects.AudioImpactElectroplate;
                Fabric.EventManager.Instance.PostEvent(impactSound, EventAction.PlaySound, null, impactAudio);
                // Shielded hits get a slightly randomised volume between 0.74 and 0.78.
                Fabric.EventManager.Instance.PostEvent(impactSound, EventAction.SetVolume, UnityEngine.Random.Range(0.74f, 0.78f), impactAudio);
            }
            else
            {
                Fabric.EventManager.Instance.PostEvent(playersWeapon ? _effects.AudioImpactPlayerCube : _effects.AudioImpactCube, EventAction.PlaySound, null, impactAudio);
            }
        }
        else if(hitResult.targetType == TargetType.FusionShield)
        {
            Fabric.EventManager.Instance.PostEvent(_effects.AudioImpactFusionShield, EventAction.PlaySound, null, impactAudio);
        }
        else if(hitAnything)
        {
            if (!Config.Current.Misc.UseAlternativeRailGroundHitSound)
            {
                Fabric.EventManager.Instance.PostEvent(_effects.AudioImpactMiss, EventAction.PlaySound, null, impactAudio);
            }
            else
            {
                string eventName = AudioFabricEvent.Name(AudioFabricGameEvents.ProtoniumCubeHit);
                Fabric.EventManager.Instance.PostEvent(eventName, EventAction.PlaySound, null, impactAudio);
                Fabric.EventManager.Instance.PostEvent(eventName, EventAction.SetVolume, 0.2261f, impactAudio);
            }
        }     
    }

    #endregion

    /// <summary>
    /// Acts only for the local owner. The command and dependency are created on first use, and the
    /// dependency keeps the owner id and gridPos from that first call, so later calls change only
    /// the state.
    /// </summary>
    private void SendChargeStateIfOwnerIsMe(RailGunWeaponManager.RailGunState state)
    {
        if(_playerTeamsContainer.IsMe(_ownerId, TargetType.Player))
        {
            if(_cachedStateCommand == null)
            {
                _cachedStateCommand = _commandFactory.Build<BroadcastRailGunStateClientCommand>();
            }

            if(_cachedStateDependency == null)
            {
                _cachedStateDependency = new RailGunChargeStateDependency(_ownerId, gridPos, state);
            }
            else
            {
                _cachedStateDependency.state = state;
            }

            _cachedStateCommand.Inject(_cachedStateDependency);
            _cachedStateCommand.Execute();

            // Only the start of charging is reported to the remote-player manager.
            if(state == RailGunWeaponManager.RailGunState.Charging)
            {
                _railStateManager.RailGunCharging(_ownerId, this);
            }
        }
    }

    /// <summary>
    /// Stores the state only; nothing else is notified here.
    /// </summary>
    private void SetRailStateGraphics(RailGunWeaponManager.RailGunState state)
    {
        railGunState = state;
    }

    /// <summary>
    /// Teardown runs only for initialised weapons, and stopping the status effect here also
    /// broadcasts Idle for the local owner.
    /// </summary>
    internal override void OnDisable()
    {
        if (_isInitialized)
        {
            base.OnDisable();

            StopStatusEffect();
            _railStateGraphics.UnRegisterWeapon(this, _ownerId);
        }
    }

    /// <summary>
    /// Chooses effect assets by colour team. A colour team id of 250 loads a shared shield-hit
    /// prefab for both variants plus a beam texture. Halloween battles swap the shield-hit and
    /// explosion prefabs and pick the beam texture by team. Otherwise the custom beam is cleared so
    /// the default texture returns.
    /// </summary>
    public void OnMachineRecoloured(bool isEnemy, int colourTeamId)
    {
        if (colourTeamId == 250)
        {
            // The chained assignment gives both the own and enemy shield-hit slots the same
            // prefab.
            specialWeaponEffects._SuccessfulImpactShieldsPrefab_E =
            specialWeaponEffects._SuccessfulImpactShieldsPrefab = AssetBundleContainer.LoadGameObject("ShieldHit01_New_YLW", "YellowTeamContent");
            _customBeamTex = AssetBundleContainer.LoadTexture("Rail_cannon_trail_G", "YellowTeamContent");
        }
        else if (LobbyClientUnity.isHalloweenBattle)
        {
            _SuccessfulImpactElectroplatePrefab = AssetBundleContainer.LoadGameObject("ShieldHit02_GRN", "halloween_content");
            _SuccessfulImpactElectroplatePrefab_E = AssetBundleContainer.LoadGameObject("ShieldHit02_ORNG", "halloween_content");

            _weaponHitEffects.successfulImpactPrefab = AssetBundleContainer.LoadGameObject("Rail_explosion_L5_NEW_GRN", "halloween_content");
            _weaponHitEffects.successfulImpactPrefab_E = AssetBundleContainer.LoadGameObject("Rail_explosion_L5_NEW_ORNG", "halloween_content");

            if (_isEnemyTeam == true)
            {
                _customBeamTex = AssetBundleContainer.LoadTexture("Rail_cannon_trail_orange", "halloween_content");
            }
            else
            {
                _customBeamTex = AssetBundleContainer.LoadTexture("Rail_cannon_trail_green", "halloween_content");
            }
        }
        else
        {
            _customBeamTex = null;
        }
    }
}
