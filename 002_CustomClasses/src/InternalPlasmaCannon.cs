/*
 * Runs a plasma cannon: it launches pooled plasma projectiles, turns each impact into proposed
 * cube damage for players, team bases and fusion towers, and shows the matching particles, lights
 * and sounds. The constructor reads the PlasmaCannon component, applies stat overrides and copies
 * its ranges, radii, damage values and prefabs into fields, which LevelUp and the splash-radius
 * modifier listener later rescale. WeaponUpdate executes fireCommand and can schedule
 * FireSecondShot, which calls FireWeapon again after a randomized delay; FireWeapon launches the
 * projectile through PerformFireEffect and, for the local player in multiplayer, sends a
 * fire-effect command. When a projectile reports back through OnProjectileHit, the direct hit and
 * the splash sphere are merged into one entry per target, passed to the damage propagator, sent as
 * one fire command per target type (or a miss command when nothing was hit), and then shown by
 * PerformExplosionEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CustomClasses;
using CustomClasses.Weapons;
using Simulation;
using Svelto.Command;
using Utility;

/// <summary>
/// Holds per-weapon state on top of InternalBaseWeapon; exposes projectile lifetime and range
/// through IProjectileWeapon, and swaps prefabs and trail material through
/// INotifyMachineRecoloured.
/// </summary>
internal sealed class InternalPlasmaCannon : InternalBaseWeapon, IProjectileWeapon, INotifyMachineRecoloured
{
    [Obsolete("Use PlasmaCannonStatic.ChargeLoopSound instead")]
    internal string chargeSound => PlasmaCannonStatic.ChargeLoopSound;
    
    [Obsolete("Use PlasmaCannonStatic.ChargeFinishedSound instead")]
    internal string chargeFinishedSound => PlasmaCannonStatic.ChargeFinishedSound;

    /// <summary>
    /// Electronivity values handed to the damage propagator. For player hits it is lerped from
    /// ELECTRONIVITY_AT_RADIUS_EDGE up to ELECTRONIVITY or ELECTRONIVITY_MEGA according to how
    /// close the damage is to full; team bases and towers get ELECTRONIVITY directly.
    /// </summary>
    private const float ELECTRONIVITY = 1.25f;
    private const float ELECTRONIVITY_MEGA = 1.25f;
    private const float ELECTRONIVITY_AT_RADIUS_EDGE = 0.5f;

    internal float flamTimeRemaining;
    private PlasmaCannonAudio _plasmaCannonAudio;

    private int _baseDamageAtEdge;
    private float _maxRange = float.MaxValue;
    private float _maxTime = float.MaxValue;
    private float _projectileDuration;
    private float _timeToFullDamage;
    private float _explosionRadius;
    private float _currentExplosionRadius;
    /// <summary>
    /// Set by UpdateSplashRadiusModifier and stays 1 until the listener first fires; it scales the
    /// hit-time explosion radius and the impact light range, but not _currentExplosionRadius
    /// itself.
    /// </summary>
    private float _explosionRadiusModifier = 1;
    /// <summary>
    /// Fraction of the full radius that a projectile explodes with at zero flight time, clamped to
    /// 0..1 in InitWeaponVariables and grown toward 1 by the falloff in OnProjectileHit.
    /// </summary>
    private float _startingRadiusScale;
    private GameObject _HitSelfPrefab;
    private GameObject _SecondaryImpactPrefab;
    private GameObject _SecondaryImpactPrefab_E;
    private GameObject _SecondaryImpactElectroplatePrefab;
    private GameObject _SecondaryImpactElectroplatePrefab_E;
    private SplashDamageUtility _splashUtil;
    internal int explosionLayer { get; private set; }
    
    private bool _isMegaWeapon;

    /// <summary>
    /// Damage values before overclocking; LevelUp always derives the current values from these, so
    /// repeated level-ups do not compound.
    /// </summary>
    private int _baseDamage;
    /// <summary>
    /// Full damage at the centre and at the edge after overclocking; the splash formulas
    /// interpolate between these two.
    /// </summary>
    private int _currentOcDamage;
    private int _currentOcDamageAtEdge;
    
    internal float maxTime => _maxTime;

    internal SecondPlasmaShot secondPlasmaShot;
    /// <summary>
    /// While true, WeaponUpdate does not fire and a pending second shot is dropped.
    /// </summary>
    private bool _isRectifying;
    /// <summary>
    /// Stops WeaponUpdate from starting another FireSecondShot coroutine while one is still
    /// waiting.
    /// </summary>
    private bool _secondShotQueued;

    private bool _isAprilFoolsWeapon;
    /// <summary>
    /// Colliders of this weapon's own hierarchy, gathered once on first fire and handed to every
    /// projectile.
    /// </summary>
    private List<Collider> _ignoredColliders;
    
    /// <summary>
    /// Trail material chosen on recolour; when it is null, each launched projectile resets to its
    /// own material.
    /// </summary>
    [MarkForDisposal]
    private Material _specialTrailMat;

    [MarkForDisposal] 
    internal GameObject _fusionShieldExplosionPrefab;

    /// <summary>
    /// Counts launched shots; its parity picks which side the muzzle flash of a double-shot weapon
    /// is offset to.
    /// </summary>
    private int _shotCount;
    /// <summary>
    /// Commands are built once on first use and then re-injected or repopulated for each shot
    /// instead of being rebuilt.
    /// </summary>
    private IInjectableCommand _cachedFireEffectCommand;
    private BroadcastMissClientCommand _cachedMissCommand;

    /// <summary>
    /// Passes the accessibility shake multipliers to the base before reading the tag, so the tag
    /// check below can override them.
    /// </summary>
    internal InternalPlasmaCannon(PlasmaCannonAudio plasmaCannonAudio, SplashDamageUtility splashDamageUtil, PlasmaCannon bw) : base(bw, Config.Current.Accessibility.PlasmaShakeDurationMultiplier, Config.Current.Accessibility.PlasmaShakeMagnitudeMultiplier)
    {
        _plasmaCannonAudio = plasmaCannonAudio;
        _splashUtil = splashDamageUtil;

        CustomTag tag = bw.gameObject.GetComponent<CustomTag>();

        // A weapon whose CustomTag matches this value takes the _isAprilFoolsWeapon branches
        // throughout the class.
        if (tag != null && tag.Tag == CustomTagEnum.AprilFoolsWeaponPlasmaTX2)
        {
            _isAprilFoolsWeapon = true;
            // Replaces the shake multipliers the base received from the accessibility config with
            // (1, 1).
            _shakeMultipliers = new Vector2(1, 1);
        }
        
        // Runs after the tag check, because InitWeaponVariables reads _isAprilFoolsWeapon to set
        // stopRotationDistance.
        InitWeaponVariables(bw);
    }

    protected override void OnSetOwner(int ownerPlayerId, int machineId)
    {
        // Registers UpdateSplashRadiusModifier for modifier id 112002 of the owner; the last
        // argument is passed as false.
        modifiers.AddListener(_ownerId, 112002, UpdateSplashRadiusModifier, false);
    }

    /// <summary>
    /// Stores a modifier value as the explosion-radius multiplier. The lower bound of 0.01 keeps
    /// the radius positive, so e.g. a value of 0 becomes 0.01 and a value of 1.3 becomes 1.15 for
    /// the tagged weapon but stays 1.3 otherwise.
    /// </summary>
    private void UpdateSplashRadiusModifier(int modifierId, float value)
    {
        if (_isAprilFoolsWeapon)
        {
            _explosionRadiusModifier = Mathf.Clamp(value, 0.01f, 1.15f);
            return;
        }

        _explosionRadiusModifier = Mathf.Max(value, 0.01f);
    }

    /// <summary>
    /// Applies stat overrides to the component, writes several of them back to bw and weaponStats,
    /// and then copies the resulting values into this object's fields; the field copies happen last
    /// so that they see the overridden values.
    /// </summary>
    private void InitWeaponVariables(PlasmaCannon bw)
    {
        // Caps the protonium damage scale on the component at 1.75.
        if (bw.WeaponStats.ProtoniumDamageScale > 1.75f)
        {
            bw.WeaponStats.ProtoniumDamageScale = 1.75f;
        }
        
        // Remaps one exact DamageInflicted value to another; every other value passes through
        // unchanged.
        if (bw.WeaponStats.DamageInflicted == 17218)
        {
            bw.WeaponStats.DamageInflicted = 18079;
        }

        // This exact DamageInflicted value marks the weapon as the mega variant: new damage and
        // protonium scale, a radius 15% larger (e.g. 10 becomes 11.5), a fixed edge damage,
        // tighter second-shot timing and level 11.
        if (bw.WeaponStats.DamageInflicted == 12614)
        {
            bw.WeaponStats.DamageInflicted = 19988;
            bw.WeaponStats.ProtoniumDamageScale = 1.75f;

            bw.explosionRadius *= 1.15f;
            bw.damageAtEdge = 4933;

            // The second-shot timing is only overridden when the component already fires twice.
            if (bw.secondPlasmaShot.fireTwice)
            {
                bw.secondPlasmaShot.secondFireDelay = 0.125f;
                bw.secondPlasmaShot.secondFireDeviation = 0.011f;
            }

            stopRotationDistance = 220;
            _isMegaWeapon = true;

            bw.WeaponStats.Level = 11;
        }
        
        if (_isAprilFoolsWeapon)
        {
            stopRotationDistance = 250;
        }

        // The reduced range is stored back on bw, and both weaponStats.ProjectileRange and
        // _maxRange read that reduced value; e.g. 500 becomes 430.
        bw.maxRange = bw.maxRange * 0.86f;
        
        weaponStats.ProjectileRange = bw.maxRange;
        // Doubles the aim speed held in weaponStats.
        weaponStats.AimSpeed *= 2;

        _weaponHitEffects = bw.hitEffects;
        _HitSelfPrefab = bw.HitSelfPrefab;
        _SecondaryImpactPrefab = bw.SecondaryImpactPrefab;
        _SecondaryImpactPrefab_E = bw.SecondaryImpactPrefab_E;
        _SecondaryImpactElectroplatePrefab = bw.SecondaryImpactElectroplatePrefab;
        _SecondaryImpactElectroplatePrefab_E = bw.SecondaryImpactElectroplatePrefab_E;

        _baseDamageAtEdge = bw.damageAtEdge;
        _maxRange = bw.maxRange;
        _maxTime = bw.maxTime;
        _timeToFullDamage = bw.timeToFullDamage;
        _explosionRadius = bw.explosionRadius;
        _currentExplosionRadius = _explosionRadius;
        // Clamped so that the radius interpolation in OnProjectileHit stays between the starting
        // fraction and the full radius.
        _startingRadiusScale = Mathf.Clamp01(bw.startingRadiusScale);
        secondPlasmaShot = bw.secondPlasmaShot;

        verticalRotationMult = 0.9f;

        // Read after the overrides above, so the base damage includes any remapped DamageInflicted
        // value.
        _baseDamage = bw.WeaponStats.DamageInflicted;
        _currentOcDamage = _baseDamage;
        _currentOcDamageAtEdge = _baseDamageAtEdge;
    }

    /// <summary>
    /// Swaps prefabs after the base has fixed its effects: higher-quality splash cubes, renamed
    /// shield-hit prefabs, a muzzle flash per weapon variant and, in one mode, a separate
    /// fusion-shield explosion.
    /// </summary>
    protected override void FixEffects()
    {
        base.FixEffects();

        // Only at quality levels above 1 and for weapon level 7 or higher; the mega override sets
        // level 11, so it qualifies.
        if (QualitySettingsUtility.qualityLevel > 1 && weaponStats.Level >= 7)
        {
            _SecondaryImpactPrefab = AssetBundleContainer.LoadGameObject("Plasma_splash_cube_L5", "eff");
            _SecondaryImpactPrefab_E = AssetBundleContainer.LoadGameObject("Plasma_splash_cube_L5_E", "eff");
        }

        // Chooses by prefab name, so a prefab already swapped (for example by a recolour) keeps
        // its own name and is left alone.
        if (_SecondaryImpactElectroplatePrefab.name == "ShieldHit01")
        {
            _SecondaryImpactElectroplatePrefab = AssetBundleContainer.LoadGameObject("ShieldHit01_New", "eff");
        }
        
        if (_SecondaryImpactElectroplatePrefab_E.name == "ShieldHit01_E")
        {
            _SecondaryImpactElectroplatePrefab_E = AssetBundleContainer.LoadGameObject("ShieldHit01_New_E", "eff");
        }

        // Only one of these three branches runs; the tagged weapon wins over the mega weapon if
        // both flags are set.
        if (_isAprilFoolsWeapon)
        {
            _effects.MuzzleFlashPrefab = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_TX2_AprilFools", "eff");
            _effects.MuzzleFlashPrefab_E = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_TX2_AprilFools_E", "eff");
        }
        else if (_isMegaWeapon)
        {
            _effects.MuzzleFlashPrefab = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_L6", "eff");
            _effects.MuzzleFlashPrefab_E = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_L6_E", "eff");
        }
        else
        {
            _effects.MuzzleFlashPrefab = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_L5", "eff");
            _effects.MuzzleFlashPrefab_E = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_L5_E", "eff");
        }

        // _fusionShieldExplosionPrefab is only loaded here in multiplayer battle-arena modes with
        // the config flag on; otherwise it stays null unless a recolour sets it, and GetHitEffect
        // then falls back to the normal impact prefab.
        if (WorldSwitching.IsMultiplayer() &&
            GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()) &&
            Config.Current.Misc.UseAlternativePlasmaFusionShieldHitParticles)
        {
            if (_useEnemyEffects)
            {
                _fusionShieldExplosionPrefab = AssetBundleContainer.LoadGameObject("Plasma_FS_Hit_L5_E", "eff");
            }
            else
            {
                _fusionShieldExplosionPrefab = AssetBundleContainer.LoadGameObject("Plasma_FS_Hit_L5", "eff");
            }
        }
    }

    /// <summary>
    /// Runs base start-up first, then remaps two impact-sound names to lower-level variants and
    /// sets the pitch that PlayHitByPlayerSound uses for player-cube hits.
    /// </summary>
    internal void Start(PlasmaCannon bw)
    {
        base.Start(bw);
        if (_effects.AudioImpactPlayerCube == "KUB_DEMO_fabric_LaserCannon_lvl02_Impact_Player_kube")
        {
            _effects.AudioImpactPlayerCube = "KUB_DEMO_fabric_LaserCannon_lvl01_Impact_Player_kube";
            hitAudioPitch = 0.67f;
        }
        else if (_effects.AudioImpactPlayerCube == "KUB_DEMO_fabric_LaserCannon_lvl04_Impact_Player_kube")
        {
            _effects.AudioImpactPlayerCube = "KUB_DEMO_fabric_LaserCannon_lvl03_Impact_Player_kube";
            hitAudioPitch = 0.71f;
        }
        else if (_isMegaWeapon)
        {
            hitAudioPitch = 0.66f;
        }
        else if (_isAprilFoolsWeapon)
        {
            hitAudioPitch = 0.334f;
        }
    }

    /// <summary>
    /// Rescales from the base values: e.g. base damage 20000 with plasmaDamage 1.1 gives
    /// FloorToInt(22000) = 22000, and a radius of 8 with plasmaBlastRadius 1.25 gives 10.
    /// </summary>
    internal override void LevelUp(OverclockerLevelData levelData)
    {
        this._currentExplosionRadius = levelData.plasmaBlastRadius * _explosionRadius;
        this._currentOcDamage = Mathf.FloorToInt(_baseDamage * levelData.plasmaDamage);
        this._currentOcDamageAtEdge = Mathf.FloorToInt(_baseDamageAtEdge * levelData.plasmaDamage);
    }

    /// <summary>
    /// Warms the pools with one projectile and one impact per shot in a volley, so a double-shot
    /// weapon preallocates 2 of each.
    /// </summary>
    internal override void PreallocateEffectPools()
    {
        base.PreallocateEffectPools();
        int preallocationRecommendedSize = 1;
        
        if (secondPlasmaShot.fireTwice)
        {
            preallocationRecommendedSize++;
        }
        
        // Preallocates only the friendly or only the enemy set of prefabs, matching what
        // PerformFireEffect and GetHitEffect will later request.
        if (!_useEnemyEffects)
        {
            gameObjectPools.plasmaProjectilePool.Preallocate(_weaponHitEffects.projectilePrefab, preallocationRecommendedSize, InitializeProjectile);
            gameObjectPool.Preallocate(_weaponHitEffects.successfulImpactPrefab, preallocationRecommendedSize, AddRecycleOnInit);

            // Protonium and fusion-shield hit prefabs are only preallocated in multiplayer
            // battle-arena modes.
            if (WorldSwitching.IsMultiplayer() && GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
            {
                gameObjectPool.Preallocate(_weaponHitEffects.protoniumHitPrefab, 1, AddRecycleOnInit);
                gameObjectPool.Preallocate(_weaponHitEffects.fusionShieldHitPrefab, 1, AddRecycleOnInit);
            }
        }
        else
        {
            gameObjectPools.plasmaProjectilePool.Preallocate(_weaponHitEffects.projectilePrefab_E, preallocationRecommendedSize, InitializeProjectile);
            gameObjectPool.Preallocate(_weaponHitEffects.successfulImpactPrefab_E, preallocationRecommendedSize, AddRecycleOnInit);
            
            if (WorldSwitching.IsMultiplayer() && GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
            {
                gameObjectPool.Preallocate(_weaponHitEffects.protoniumHitPrefab_E, 1, AddRecycleOnInit);
                gameObjectPool.Preallocate(_weaponHitEffects.fusionShieldHitPrefab_E, 1, AddRecycleOnInit);
            }
        }

        gameObjectPool.Preallocate(_HitSelfPrefab, 1, AddRecycleOnInit);
        
        // Null unless FixEffects or a recolour loaded a fusion-shield explosion prefab.
        if (_fusionShieldExplosionPrefab != null)
        {
            gameObjectPool.Preallocate(_fusionShieldExplosionPrefab, 1, AddRecycleOnInit);
        }
    }

    /// <summary>
    /// For the tagged weapon, raises the aim point with distance before the base aims: e.g. at
    /// distance 150 the offset is Clamp(100, 0, 200) = 100, so the aim point rises by 10 units;
    /// beyond 250 it rises by at most 20.
    /// </summary>
    internal override void AimWeapon(Vector3 aimPoint, float deltaTime)
    {
        if (_isAprilFoolsWeapon) // plasma is slightly dependent on distance, so we raise the aiming location a bit
        {
            var distance = Vector3.Distance(aimPoint, transform.position);
            var offset = Mathf.Clamp(distance - 50, 0, 200f);
            aimPoint.y += offset * 0.1f;
        }
        
        base.AimWeapon(aimPoint, deltaTime);
    }

    /// <summary>
    /// Pool initialiser for new projectile instances: removes their colliders, gives them a recycle
    /// component bound to the plasma projectile pool and attaches the projectile behaviour with its
    /// containers.
    /// </summary>
    private void InitializeProjectile(GameObject projectileGobj)
    {
        foreach (var c in projectileGobj.GetComponentsInChildren<Collider>())
        {
            UnityEngine.Object.Destroy(c);
        }

        TrailRenderer trail = projectileGobj.GetComponentInChildren<TrailRenderer>();
        // New instances start inactive; PerformFireEffect activates them when taken from the pool.
        projectileGobj.SetActive(false);

        if (trail != null)
        {
            // With a trail, recycling waits for the trail to fade plus half a second, e.g. a 0.3 s
            // trail recycles after 0.8 s.
            AutoRecycleBehaviourWithDelay comp = projectileGobj.AddComponent<AutoRecycleBehaviourWithDelay>();
            comp.SetPool(gameObjectPools.plasmaProjectilePool);
            comp.delay = trail.time + 0.5f;
        }
        else
        {
            AutoRecycleBehaviour comp = projectileGobj.AddComponent<AutoRecycleBehaviour>();
            comp.SetPool(gameObjectPools.plasmaProjectilePool);
        }

        PlasmaCannonProjectile proj;

        // The tagged weapon gets its own projectile subclass; every other weapon goes through the
        // factory.
        if (_isAprilFoolsWeapon)
        {
            proj = projectileGobj.AddComponent<PlasmaCannonProjectileAprilFools>();
        }
        else
        {
            proj = PlasmaCannonProjectileMbFactory.Build(projectileGobj);
        }

        // Injects the containers that the projectile needs when it reports its hit back.
        proj.InjectDependencies(_machineRootContainer, _playerTeamsContainer, _machineManager, _livePlayersContainer,
            _rigidbodyDataContainer);

    }

    [Obsolete("Use AddRecycleOnInit instead")]
    private void AddExplosionComponents(GameObject go)
    {
        AddRecycleOnInit(go);
    }

    /// <summary>
    /// Fires one projectile. The muzzle position and inaccurate direction are computed once, so the
    /// local launch and the fire-effect command sent to the server use the same direction.
    /// </summary>
    protected override void FireWeapon()
    {
        // Returns without firing, without a charge sound and without a command while the weapon is
        // not ready.
        if (!_isReady)
        {
            return;
        }

        if (IsSpectatedPlayersWeapon())
        {
            PlayChargeSound();
        }

        Vector3 muzzlePosition = GetMuzzlePosition();
        Vector3 firingDirection = CalculateProjectileAccuracy(_firingDirection);
        PerformFireEffect(true, GetMuzzlePosition(), firingDirection, true, _cameraHelper.GetDistanceFromMachine(TargetType.Player, _ownerId, true), 0f);

        // Only the owning local player sends the fire-effect command, and only in multiplayer;
        // BaseFireWeapon runs either way.
        if (WorldSwitching.IsMultiplayer() && _playerTeamsContainer.IsMe(_ownerId, TargetType.Player))
        {
            SendFireEffectCommandToServer(muzzlePosition, firingDirection, _ownerId);
        }
        
        BaseFireWeapon(_ownerId);
    }

    /// <summary>
    /// Wraps the launch into a WeaponFireEffectDependency stamped with NetworkTime.FloatTime and
    /// executes the cached command.
    /// </summary>
    private void SendFireEffectCommandToServer(Vector3 launchPosition, Vector3 direction, int firingPlayer)
    {
        WeaponFireEffectDependency fireEffectDependency = new WeaponFireEffectDependency(launchPosition,
            direction,
            firingPlayer,
            gridPos,
            NetworkTime.FloatTime);
        if (_cachedFireEffectCommand == null)
        {
            _cachedFireEffectCommand = _commandFactory.Build<WeaponFireEffectClientCommand>();
        }

        _cachedFireEffectCommand.Inject(fireEffectDependency);
        _cachedFireEffectCommand.Execute();
    }

    /// <summary>
    /// Called when a projectile lands: works out the radius for its flight time, collects the
    /// direct and splash hits per target type, proposes damage for each, sends the resulting fire
    /// commands or a miss command, and plays the explosion.
    /// </summary>
    public void OnProjectileHit(bool hitCube, bool hitSelf, bool hitAlly, bool hitOwnBase,
        Byte3 hitGridPos, int firstHitPlayerId, Vector3 launchPosition, Vector3 worldHitPosition, Vector3 normal,
        float projectAliveTime, IMachineMap firstHitMachineMap, TargetType targetType)
    {
        // Hits arriving after the weapon was removed from the world are ignored entirely,
        // including effects.
        if (removedFromWorld)
        {
            return;
        }

        // Projectiles that land before _timeToFullDamage get a falloff below 1: with T = 1 s and a
        // 0.25 s flight, (1 - 0.25) / 1 = 0.75 gives a falloff of 0.25. The clamp at 0.1 caps the
        // early value at 0.9 until full time; with T = 0 the falloff is always 1.
        float falloffProgress = 1f;
        if (_timeToFullDamage > 0 && (projectAliveTime < _timeToFullDamage))
        {
            falloffProgress = 1f - Mathf.Clamp((_timeToFullDamage - projectAliveTime) / _timeToFullDamage, 0.1f, 1f);
        }

        // Grows the radius from the starting fraction to the full radius: starting scale 0.5 and
        // falloff 0.25 give 0.5 + 0.5 * 0.25 = 0.625, so a current radius of 8 with modifier 1
        // explodes at radius 5.
        float progressToBaseRadius = _startingRadiusScale + (1 - _startingRadiusScale) * falloffProgress;
        float explosionRadius = _currentExplosionRadius * progressToBaseRadius * _explosionRadiusModifier;
        
        Utility.Console.Log($"Explosion Radius: {explosionRadius}");

        List<CubesHitData> hitCubesPlayers = new List<CubesHitData>();
        List<CubesHitData> hitCubesTeamBases = new List<CubesHitData>();
        List<CubesHitData> hitCubesTowers = new List<CubesHitData>();

        // The direct hit counts only for a cube of someone other than the shooter, an ally or the
        // shooter's own base.
        GetDirectHitCube(ref hitCubesPlayers, ref hitCubesTeamBases, ref hitCubesTowers, hitCube, hitOwnBase,
            hitSelf || hitAlly, hitGridPos, firstHitPlayerId, firstHitMachineMap, targetType);

        // Merges the splash sphere into the direct-hit lists, keeping one entry per hit target
        // with its highest damage.
        GetNearestCubeWithinSphere(ref hitCubesPlayers, ref hitCubesTeamBases, ref hitCubesTowers,
            worldHitPosition, normal, explosionRadius, hitCube, targetType, firstHitPlayerId, falloffProgress);

        // calculate cube positions

        Vector3 hitCubeWorldPosition = worldHitPosition;

        List<HitCubeInfo> playerPlasmaHits = new List<HitCubeInfo>();
        List<HitCubeInfo> teamPlasmaHits = new List<HitCubeInfo>();
        List<HitCubeInfo> towerPlasmaHits = new List<HitCubeInfo>();
        bool hasHitPlayer = false;
        bool hasHitTeamBase = false;
        bool hasHitTower = false;

        // The first player entry wins; team base or tower entries only supply the first hit cube
        // when no player was hit.
        InstantiatedCube firstHitCube = null;

        // The shooter's team, used to look up the protonivity that scales protonium damage.
        int playerUsingWeaponTeam = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);

        if (hitCubesPlayers.Count > 0)
        {
            hasHitPlayer = true;
            firstHitCube = hitCubesPlayers[0].cubeHit;

            for (int i = 0; i < hitCubesPlayers.Count; i++)
            {
                CubesHitData hitCubeData = hitCubesPlayers[i];

                // Where this hit sits between edge and full damage: full 20000, edge 5000 and
                // damage 12500 give (12500 - 5000) / 15000 = 0.5.
                var damageAsPercent = Mathf.Clamp01((float)(hitCubeData.damage - _currentOcDamageAtEdge) /
                                                    (_currentOcDamage - _currentOcDamageAtEdge));
                
                float electronivity;

                // The tagged weapon always uses 25. Otherwise hits below 20% get the edge value
                // 0.5, and the rest lerp from 0.5, so there is a step from 0.5 to 0.65 at 20%.
                if (_isAprilFoolsWeapon)
                {
                   electronivity = 25;
                }
                else if (damageAsPercent < 0.2f)
                {
                    if (_isMegaWeapon)
                    {
                        electronivity = ELECTRONIVITY_AT_RADIUS_EDGE;
                    }
                    else
                    {
                        electronivity = ELECTRONIVITY_AT_RADIUS_EDGE;
                    }
                }
                else
                {
                    if (_isMegaWeapon)
                    {
                        electronivity = Mathf.Lerp(ELECTRONIVITY_AT_RADIUS_EDGE, ELECTRONIVITY_MEGA, damageAsPercent);
                    }
                    else
                    {
                        // For example, damageAsPercent 0.5 gives Lerp(0.5, 1.25, 0.5) = 0.875.
                        electronivity = Mathf.Lerp(ELECTRONIVITY_AT_RADIUS_EDGE, ELECTRONIVITY, damageAsPercent);
                    }
                }

                var machineMap = _machineManager.GetMachineMap(TargetType.Player, hitCubeData.playerId);
                Rigidbody hitRB = _rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, hitCubeData.playerId);
                // Damage is scaled by the owner's modifiers 112000 and 110000 and floored; the
                // chassis and conducted ratios are scaled by damageAsPercent clamped to 0.1..1, so
                // even edge hits pass on at least 10% of each ratio.
                DestructionGroup destroyedCubes =
                    _damagePropagator.GetProposedDamage(hitCubeData.playerId, hitCubeData.cubeHit, Mathf.FloorToInt(hitCubeData.damage * 
                            modifiers.GetModifierValue(_ownerId, 112000) * 
                             modifiers.GetModifierValue(_ownerId, 110000)), weaponStats.DamageRatioPassedToChasis * Mathf.Clamp(damageAsPercent, 0.1f, 1f),
                        weaponStats.DamageRatioConducted * Mathf.Clamp(damageAsPercent, 0.1f, 1f), electronivity, 
                        weaponStats.ProtoniumDamageScale * _gameStats.GetProtonivityForTeam(targetType, playerUsingWeaponTeam),
                        machineMap, hitRB, targetType);

                // Hit info is only generated when the propagator proposes destroying at least one
                // cube.
                if (destroyedCubes.cubes.Count > 0)
                {
                    _damagePropagator.GenerateDestructionGroupHitInfo(hitCubeData.playerId, destroyedCubes,
                        ref playerPlasmaHits, machineMap);
                }
            }
        }

        // Team bases use the unscaled ratios and the fixed ELECTRONIVITY, unlike player hits.
        if (hitCubesTeamBases.Count > 0)
        {
            hasHitTeamBase = true;

            if (firstHitCube == null)
            {
                firstHitCube = hitCubesTeamBases[0].cubeHit;
            }

            for (int i = 0; i < hitCubesTeamBases.Count; i++)
            {
                CubesHitData hitCubeData = hitCubesTeamBases[i];

                var machineMap = _machineManager.GetMachineMap(TargetType.TeamBase, hitCubeData.playerId);
                Rigidbody hitRB = _rigidbodyDataContainer.GetRigidBodyData(TargetType.TeamBase, hitCubeData.playerId);
                DestructionGroup destroyedCubes =
                    _damagePropagator.GetProposedDamage(hitCubeData.playerId, hitCubeData.cubeHit,
                        Mathf.FloorToInt( hitCubeData.damage * modifiers.GetModifierValue(_ownerId, 112000) * modifiers.GetModifierValue(_ownerId, 110000)), weaponStats.DamageRatioPassedToChasis, weaponStats.DamageRatioConducted, ELECTRONIVITY, 
                        weaponStats.ProtoniumDamageScale * _gameStats.GetProtonivityForTeam(targetType, playerUsingWeaponTeam),
                        machineMap, hitRB, targetType);

                if (destroyedCubes.cubes.Count > 0)
                {
                    _damagePropagator.GenerateDestructionGroupHitInfo(hitCubeData.playerId, destroyedCubes,
                        ref teamPlasmaHits, machineMap);
                }
            }
        }

        // Towers are handled the same way as team bases, with the tower machine map and rigidbody.
        if (hitCubesTowers.Count > 0)
        {
            hasHitTower = true;

            if (firstHitCube == null)
            {
                firstHitCube = hitCubesTowers[0].cubeHit;
            }

            for (int i = 0; i < hitCubesTowers.Count; i++)
            {
                CubesHitData hitCubeData = hitCubesTowers[i];


                var machineMap = _machineManager.GetMachineMap(TargetType.FusionTower, hitCubeData.playerId);
                Rigidbody hitRB = _rigidbodyDataContainer.GetRigidBodyData(TargetType.FusionTower, hitCubeData.playerId);
                DestructionGroup destroyedCubes =
                    _damagePropagator.GetProposedDamage(hitCubeData.playerId, hitCubeData.cubeHit,
                        Mathf.FloorToInt( hitCubeData.damage * modifiers.GetModifierValue(_ownerId, 112000) * modifiers.GetModifierValue(_ownerId, 110000)), weaponStats.DamageRatioPassedToChasis, weaponStats.DamageRatioConducted, ELECTRONIVITY, 
                        weaponStats.ProtoniumDamageScale * _gameStats.GetProtonivityForTeam(targetType, playerUsingWeaponTeam),
                        machineMap, hitRB, targetType);

                if (destroyedCubes.cubes.Count > 0)
                {
                    _damagePropagator.GenerateDestructionGroupHitInfo(hitCubeData.playerId, destroyedCubes,
                        ref towerPlasmaHits,
                        machineMap);
                }
            }
        }

        // The hit counts below are counts of destroyed-cube hit infos, not of targets.
        bool hasSentFireCommand = false;
        var playerCubeCount = playerPlasmaHits.Count;
        var playerTeamCount = teamPlasmaHits.Count;
        var towerCubeCount = towerPlasmaHits.Count; 

        // Sorts by owner, then takes the first entry's cube as the reference cube whose world
        // position anchors the hit offset sent with the command.
        if (playerCubeCount > 0)
        {
            OrderCubesByOwner(ref playerPlasmaHits);
            Rigidbody ownerRb = _rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, playerPlasmaHits[0].machineOwner);
            hitCubeWorldPosition = GridScaleUtility.GetCubeWorldPosition(playerPlasmaHits[0].gridLoc, ownerRb, MachineScale.PlayerData); 
            Vector3 hitPosOnCube = worldHitPosition - hitCubeWorldPosition;
            WeaponFireDependency fireDependency = new WeaponFireDependency(launchPosition, worldHitPosition, hitPosOnCube, 
    _ownerId, _machineId, gridPos, playerPlasmaHits, NetworkTime.FloatTime);

            // Each target type sends its own reliable fire command carrying only its own hit
            // infos.
            SendFireCommand(TargetType.Player, fireDependency, Riptide.MessageSendMode.Reliable);
            hasSentFireCommand = true;
        }

        if (playerTeamCount > 0)
        {
            OrderCubesByOwner(ref teamPlasmaHits);
            Rigidbody ownerRb = _rigidbodyDataContainer.GetRigidBodyData(TargetType.TeamBase, teamPlasmaHits[0].machineOwner);
            // Overwrites hitCubeWorldPosition from the player block, so when several types were
            // hit the explosion effect uses the position from the last type hit in the order
            // player, team base, tower.
            hitCubeWorldPosition = GridScaleUtility.GetCubeWorldPosition(teamPlasmaHits[0].gridLoc, ownerRb, MachineScale.TeamBaseData);
            Vector3 hitPosOnCube = worldHitPosition - hitCubeWorldPosition;
            WeaponFireDependency fireDependency = new WeaponFireDependency(launchPosition, worldHitPosition, hitPosOnCube, 
                _ownerId, _machineId, gridPos, teamPlasmaHits, NetworkTime.FloatTime);
            SendFireCommand(TargetType.TeamBase, fireDependency, Riptide.MessageSendMode.Reliable);
            hasSentFireCommand = true;
        }

        if (towerCubeCount > 0)
        {
            OrderCubesByOwner(ref towerPlasmaHits);
            Rigidbody ownerRb = _rigidbodyDataContainer.GetRigidBodyData(TargetType.FusionTower, towerPlasmaHits[0].machineOwner);
            hitCubeWorldPosition = GridScaleUtility.GetCubeWorldPosition(towerPlasmaHits[0].gridLoc, ownerRb, MachineScale.FusionTowerData);
            Vector3 hitPosOnCube = worldHitPosition - hitCubeWorldPosition;
            
            WeaponFireDependency fireDependency = new WeaponFireDependency(launchPosition, worldHitPosition, hitPosOnCube, 
                _ownerId, _machineId, gridPos, towerPlasmaHits, NetworkTime.FloatTime);
            SendFireCommand(TargetType.FusionTower, fireDependency, Riptide.MessageSendMode.Reliable);
            hasSentFireCommand = true;
        }

        // A miss is broadcast only when no target had any candidate cube; candidates whose
        // proposed damage destroyed nothing still count as hits here.
        if (!hasHitPlayer && !hasHitTeamBase && !hasHitTower && WorldSwitching.IsMultiplayer())
        {
            if (_cachedMissCommand == null)
            {
                _cachedMissCommand = _commandFactory.Build<BroadcastMissClientCommand>();
            }

            _cachedMissCommand.Populate(worldHitPosition, true, this, _ownerId, _machineId, hitSelf,
                targetType, normal);
            _cachedMissCommand.Execute();
        }

        // When commands were sent, the explosion effect uses the type with the most destroyed-cube
        // hits; ties go to player, then team base, then tower.
        if (hasSentFireCommand)
        {
            TargetType calcTargetType = TargetType.Environment;

            // For example, counts 3, 3 and 1 give a maximum of 3, which matches the player count
            // first.
            var maxHitCount = Mathf.Max(playerCubeCount,playerTeamCount, towerCubeCount);

            if (maxHitCount == playerCubeCount)
            {
                calcTargetType = TargetType.Player;
            }
            else if (maxHitCount == playerTeamCount)
            {
                calcTargetType = TargetType.TeamBase;
            }
            else if (maxHitCount == towerCubeCount)
            {
                calcTargetType = TargetType.FusionTower;
            }
            
            PerformExplosionEffect(worldHitPosition, hitCubeWorldPosition, normal, hasHitPlayer || hasHitTeamBase || hasHitTower, 
                hitSelf, firstHitCube, calcTargetType, 0);
        }
        else
        {
            // Without a sent command, the explosion uses the target type the projectile reported.
            PerformExplosionEffect(worldHitPosition, hitCubeWorldPosition, normal, hasHitPlayer || hasHitTeamBase || hasHitTower,
                hitSelf, firstHitCube, targetType, 0);
        }
    }

    /// <summary>
    /// Adds at most one entry, for the cube at the hit grid position with full overclocked damage,
    /// to the list matching the target type.
    /// </summary>
    private void GetDirectHitCube(ref List<CubesHitData> hitCubesPlayers, ref List<CubesHitData> hitCubesTeamBases,
        ref List<CubesHitData> hitCubesTowers, bool hitCube, bool hitOwnBase, bool isOnMyTeam,
        Byte3 hitGridPos, int hitPlayerId, IMachineMap hitMachineMap, TargetType targetType)
    {
        // No direct entry for misses, for the shooter or allies, or for the shooter's own base.
        if (!hitCube || isOnMyTeam || hitOwnBase)
        {
            return;
        }

        CubesHitData hitCubeData = new CubesHitData();

        hitCubeData.playerId = hitPlayerId;
        hitCubeData.damage = _currentOcDamage;
        hitCubeData.cubeHit = MachineUtility.GetCubeAtGridPosition(hitGridPos, hitMachineMap);
        // Environment and fusion-shield hits add nothing, so they can only be damaged through the
        // splash lists, if at all.
        switch (targetType)
        {
            case TargetType.Environment:
                break;
            case TargetType.Player:
            {
                hitCubesPlayers.Add(hitCubeData);
                break;
            }
            case TargetType.TeamBase:
            {
                hitCubesTeamBases.Add(hitCubeData);
                break;
            }
            case TargetType.FusionTower:
            {
                hitCubesTowers.Add(hitCubeData);
                break;
            }
            case TargetType.FusionShield:
                break;
        }
    }

    /// <summary>
    /// Queries the splash utility for cubes inside the explosion sphere and folds them into the
    /// lists, giving each target one entry with the higher of its direct and splash damage; the
    /// lists are replaced through ref.
    /// </summary>
    private void GetNearestCubeWithinSphere(ref List<CubesHitData> hitPlayerCubes, ref List<CubesHitData> hitTeamBaseCubes,
        ref List<CubesHitData> hitFusionTowerCubes, Vector3 worldHitPosition, Vector3 normal,
        float explosionRadius, bool hitDirectCube, TargetType hitTargetType, int directHitPlayerId, float edgeDamageMultiplier)
    {
        // Fusion-shield hits get no splash at all.
        if (hitTargetType == TargetType.FusionShield)
        {
            return;
        }

        // Only the tagged weapon keeps the falloff as an edge-damage multiplier; every other
        // weapon ignores it.
        if (!_isAprilFoolsWeapon)
        {
            edgeDamageMultiplier = 1;
        }

        SplashDamageUtility.Sphere splashSphere = default(SplashDamageUtility.Sphere);
        splashSphere.position = worldHitPosition;
        splashSphere.radius = explosionRadius;

        SplashDamageUtility.HitResult newHits = new SplashDamageUtility.HitResult();
		// If the splash query throws, the error is logged and merging continues with whatever
		// newHits holds, so the direct hit is still applied.
		try 
		{
		    _splashUtil.SplashDamageCubesNew(_ownerId, splashSphere, normal, ref newHits, hitDirectCube, hitTargetType, directHitPlayerId);
		} 
		catch (Exception e) 
		{
			Utility.Console.LogError(e);
		}

        // Keys entries by target id; the direct-hit list holds at most one entry, so Add never
        // sees a duplicate key here.
        Dictionary<int, CubesHitData> playerHitCubes = new Dictionary<int, CubesHitData>();
        for (int i = 0; i < hitPlayerCubes.Count; i++)
        {
            playerHitCubes.Add(hitPlayerCubes[i].playerId, hitPlayerCubes[i]);
        }

        foreach (KeyValuePair<int, SplashDamageUtility.Target> pair in newHits.players)
        {
            // Splash never damages players on the shooter's team.
            if (_playerTeamsContainer.ArePlayersOnTheSameTeam(TargetType.Player, pair.Key, _ownerId))
            {
                continue;
            }

            int splashDamage;
            if (_isAprilFoolsWeapon)
            {
                // Tagged weapon: the falloff scales both ends, full by Clamp(f, 0.5, 1) and edge
                // by Clamp(f, 0.2, 1); with f = 0.25, full 20000 and edge 5000 the range becomes
                // 10000 down to 1250, reached at 85% of the radius.
                float damageProgress = Mathf.Clamp01(pair.Value.distance / (_currentExplosionRadius * 0.85f));

                splashDamage = Mathf.FloorToInt(Mathf.Lerp(_currentOcDamage * Mathf.Clamp(edgeDamageMultiplier, 0.5f, 1), _currentOcDamageAtEdge * Mathf.Clamp(edgeDamageMultiplier, 0.2f, 1) + 0.01f, damageProgress));
            }
            else
            {
                // Damage falls from full to edge over 75% of the current radius: radius 8 and
                // distance 3 give progress 0.5 and FloorToInt(12500.005) = 12500; from 6 onward it
                // is the edge value, and the 0.01 keeps float rounding from flooring below it.
                float damageProgress = Mathf.Clamp01(pair.Value.distance / (_currentExplosionRadius * 0.75f));
                
                splashDamage = Mathf.FloorToInt(Mathf.Lerp(_currentOcDamage, _currentOcDamageAtEdge + 0.01f, damageProgress));
            }
            
            // Targets not hit directly get a new splash-only entry at the cube the sphere found.
            if (!playerHitCubes.ContainsKey(pair.Key))
            {
                CubesHitData poll = new CubesHitData();
                poll.playerId = pair.Key;
                poll.damage = splashDamage;
                poll.cubeHit = pair.Value.cube;
                
                playerHitCubes[pair.Key] = poll;
                continue;
            }

            // CubesHitData is a class, so changing updatePoll changes the stored entry itself; a
            // higher splash damage replaces the direct damage and cube.
            if (playerHitCubes[pair.Key].damage < splashDamage)
            {
                CubesHitData updatePoll = playerHitCubes[pair.Key];
                updatePoll.damage = splashDamage;
                updatePoll.cubeHit = pair.Value.cube;
        
                playerHitCubes[pair.Key].isSplash = true;
            }
        }

        Dictionary<int, CubesHitData> teamBaseHitCubes = new Dictionary<int, CubesHitData>();
        for (int i = 0; i < hitTeamBaseCubes.Count; i++)
        {
            teamBaseHitCubes.Add(hitTeamBaseCubes[i].playerId, hitTeamBaseCubes[i]);
        }

        foreach (KeyValuePair<int, SplashDamageUtility.Target> pair in newHits.teamBases)
        {
            // Only enemy team bases take splash; their damage uses the full current radius and
            // rounds up.
            if (_playerTeamsContainer.IsOnEnemyTeam(TargetType.TeamBase, pair.Key))
            {
                // Linear from full at the centre to edge at the rim: radius 8 and distance 2 give
                // 0.75, so CeilToInt(5000 + 0.75 * 15000) = 16250.
                float damageProgress = 1-(pair.Value.distance / _currentExplosionRadius);
                int splashDamage = Mathf.CeilToInt(_currentOcDamageAtEdge + (damageProgress * (_currentOcDamage - _currentOcDamageAtEdge)));
        
                if (!teamBaseHitCubes.ContainsKey(pair.Key))
                {
                    CubesHitData poll = new CubesHitData();
                    poll.playerId = pair.Key;
                    poll.damage = splashDamage;
                    poll.cubeHit = pair.Value.cube;
                    
                    teamBaseHitCubes[pair.Key] = poll; 
                    continue;
                }

                // As for players, a direct entry is only replaced when the splash damage is
                // higher.
                if (teamBaseHitCubes[pair.Key].damage < splashDamage)
        {
                    CubesHitData updatePoll = teamBaseHitCubes[pair.Key];
                    updatePoll.damage = splashDamage;
                    updatePoll.cubeHit = pair.Value.cube;

                    teamBaseHitCubes[pair.Key].isSplash = true;
                }
            }
        }

        Dictionary<int, CubesHitData> towerHitCubes = new Dictionary<int, CubesHitData>();
        for (int i = 0; i < hitFusionTowerCubes.Count; i++)
        {
            towerHitCubes.Add(hitFusionTowerCubes[i].playerId, hitFusionTowerCubes[i]);
        }

        foreach (KeyValuePair<int, SplashDamageUtility.Target> pair in newHits.fusionTowers)
        {
            // Towers follow the same rule and formula as team bases.
            if (_playerTeamsContainer.IsOnEnemyTeam(TargetType.FusionTower, pair.Key))
            {
                float damageProgress = 1 - (pair.Value.distance / _currentExplosionRadius);
                int splashDamage = Mathf.CeilToInt(_currentOcDamageAtEdge + (damageProgress * (_currentOcDamage - _currentOcDamageAtEdge)));
        
                if (!towerHitCubes.ContainsKey(pair.Key))
                {
                    CubesHitData poll = new CubesHitData();
                    poll.playerId = pair.Key;
                    poll.damage = splashDamage;
                    poll.cubeHit = pair.Value.cube;
        
                    towerHitCubes[pair.Key] = poll;
                    continue;
                }

                if (towerHitCubes[pair.Key].damage < splashDamage)
                {
                    CubesHitData updatePoll = towerHitCubes[pair.Key];
                    updatePoll.damage = splashDamage;
                    updatePoll.cubeHit = pair.Value.cube;
                        
                    towerHitCubes[pair.Key].isSplash = true;
                }
            }
        }

        // Rebuilds each caller's list from the merged dictionaries; the order of entries follows
        // dictionary enumeration, not hit order.
        hitPlayerCubes = new List<CubesHitData>(playerHitCubes.Values);
        hitTeamBaseCubes = new List<CubesHitData>(teamBaseHitCubes.Values);
        hitFusionTowerCubes = new List<CubesHitData>(towerHitCubes.Values);
    }

    /// <summary>
    /// Launches one projectile from the pool, sets its parameters, applies recoil and camera shake,
    /// and plays the firing sound and muzzle flash when the shooter is close enough to the camera.
    /// </summary>
    internal void PerformFireEffect(bool localWeaponFired, Vector3 launchPosition, Vector3 direction, bool recoil, float shooterDistanceToCamera, float timeOffset)
    {
        GameObject chosenPrefab;
        
        // The special-effects prefab, if any, takes precedence over the weapon's own projectile
        // prefab through ResolvePrefab.
        if (_useEnemyEffects)
        {
            chosenPrefab = specialWeaponEffects.ResolvePrefab(_weaponHitEffects.projectilePrefab_E, specialWeaponEffects.projectilePrefab_E);
        }
        else
        {
            chosenPrefab = specialWeaponEffects.ResolvePrefab(_weaponHitEffects.projectilePrefab, specialWeaponEffects.projectilePrefab);
        }

        // New instances go through InitializeProjectile, which leaves them inactive, hence the
        // SetActive right after.
        GameObject explObj = gameObjectPools.plasmaProjectilePool.Use(chosenPrefab, null, InitializeProjectile);

        explObj.SetActive(true);

        ParticleSystem physExpl = explObj.GetEffect<ParticleSystem>();

        if (physExpl != null)
        {
            if (_isLocalPlayerWeapon)
            {
                // only local player weapons are permitted to simulate initial projectile positions to avoid breaking
                // environmental physics
                physExpl.Simulate(0.1f, true, true);
            }
            else
            {
                physExpl.Simulate(0.33f, true, true);
            }
            
            physExpl.Play(true);
        }

        if (IsSpectatedPlayersWeapon())
        {
            ApplyCameraShake();
        }

        // Falls back to the factory when the pooled object has no projectile behaviour yet.
        PlasmaCannonProjectile p = explObj.GetProjectile<PlasmaCannonProjectile>();
        if (p == null)
        {
            p = PlasmaCannonProjectileMbFactory.Build(explObj);
        }

        if (_ignoredColliders == null)
        {
            // cache coliders for maximum performance
            _ignoredColliders = transform.GetComponentsInChildren<Collider>().ToList();
        }
        
        // The direction is multiplied by the projectile speed to form the launch velocity;
        // timeOffset is forwarded as given.
        p.SetProjectileParameters(localWeaponFired, launchPosition, direction * weaponStats.ProjectileSpeed, this, _isEnemyTeam, 
            _ownerId, weaponStats.Level, _isMegaWeapon, timeOffset);
        
        p.SetIgnoredColliders(_ignoredColliders);

        // Resets to the projectile's own material when no recolour trail is set, so a reused
        // object does not keep an earlier trail.
        if (_specialTrailMat == null)
        {
            p.ResetMaterial();
        }
        else
        {
            p.SetTrailMaterial(_specialTrailMat);
        }

        if (recoil)
        {
            ApplyRecoil();
        }

        // Stops before any sound or muzzle flash when the weapon's object is inactive in the
        // hierarchy, after the projectile has already been launched.
        if (!transform.gameObject.activeInHierarchy)
        {
            return;
        }

        // Halves the distance used for the flash, then scales it again for the mega (0.7) or
        // tagged (0.5) weapon: 200 becomes 100, then 70 for the mega weapon.
        if (shooterDistanceToCamera < 275f)
        {
            shooterDistanceToCamera *= 0.5f; // custom culling distance for plasma muzzle flash to save a little FPS

            PlayFiringSound();
            
            Vector3 positionOffset = Vector3.zero;
            
            // For double-shot weapons, the flash is offset along the muzzle's left axis, and
            // odd-numbered shots flip it to the other side, so the flashes alternate between
            // barrels.
            if (secondPlasmaShot.fireTwice)
            {
                positionOffset = -_effects.MuzzleFlashLocation.transform.right * secondPlasmaShot.secondFireMuzzleFlashOffset;

                if (_shotCount % 2 == 1)
                {
                    positionOffset = -positionOffset;
                }
            }

            if (_isMegaWeapon)
            {
                shooterDistanceToCamera *= 0.7f;
            }
            else if (_isAprilFoolsWeapon)
            {
                shooterDistanceToCamera *= 0.5f;
            }

            InstantiateMuzzleFlash(shooterDistanceToCamera, positionOffset);
        }

        // Counted even when the flash was skipped, so the parity still follows every launched
        // shot.
        _shotCount++;
    }

    internal override void InstantiateMuzzleFlash(float distanceToCamera, Vector3 positionOffset)
    {
        base.InstantiateMuzzleFlash(distanceToCamera, positionOffset);
    }

    /// <summary>
    /// Plays the impact particles, secondary hit effect, impact light, impact sound and, for towers
    /// and team bases, protonivity effects, each limited by distance from the camera or by whether
    /// the spectated player fired.
    /// </summary>
    internal void PerformExplosionEffect(Vector3 worldHitPosition, Vector3 hitCubeWorldPosition, Vector3 normal, bool damagedCube, 
        bool hitSelf, InstantiatedCube hitCube, TargetType targetType, float shooterDistanceFromCam)
    {
        // Hits on destructible targets outside render distance still get an extra impact sound at
        // the hit point.
        if (IsOutOfRenderDistance(worldHitPosition) && TargetTypeUtil.IsDestructible(targetType) && !hitSelf)
        {
            var asObj = gameObjectPool.Use(ImpactAudioObjectName, 1, null, OnAudioPrefabInit);
            asObj.transform.position = worldHitPosition;
            PlayImpactSound(asObj, hitCube, targetType);
        }

        // Records the last hit for the base class only while the weapon is not destroyed.
        if (!_isDestroyed)
        {
            hitLastFrame = damagedCube;
            lastFrameHitCube = hitCube;
        }

        float distanceFromCam = _cameraHelper.GetDistanceFromPoint(worldHitPosition + normal * 0.05f, true, 4f);
        bool isSpectatedPlayer = IsSpectatedPlayersWeapon();
        
        bool hitTarget = damagedCube && !hitSelf;
        
        // Particles and secondary effects are skipped beyond 240 units from the camera unless the
        // spectated player fired.
        if (isSpectatedPlayer ||
            distanceFromCam < 240)
        {
            if (isSpectatedPlayer || ParticleTracker.InBounds())
            {
                GameObject chosenEffect = null;
                GameObject specialEffect = null;
                bool isSelfHit = false;
                
                // A self hit that damaged nothing shows the self-hit prefab, and only when not
                // zoomed and either local or within 30 units.
                if (hitSelf && !damagedCube && targetType != TargetType.Environment)
                {
                    isSelfHit = true;
                    
                    if (!_zoomed && (_isLocalPlayerWeapon || distanceFromCam < 30))
                    {
                        chosenEffect = gameObjectPool.Use(_HitSelfPrefab, null, AddRecycleOnInit);
                    }
                }
                else
                {
                    chosenEffect = gameObjectPool.Use(GetHitEffect(targetType, _useEnemyEffects), null, AddRecycleOnInit);

                    // The special hit effect is added only for the local player or within 100
                    // units.
                    if (_isLocalPlayerWeapon || distanceFromCam < 100)
                    {
                        specialEffect = GetSpecialHitEffect(targetType, _useEnemyEffects);

                        if (specialEffect != null)
                        {
                            specialEffect = gameObjectPool.Use(specialEffect, null, AddRecycleOnInit);
                        }
                    }
                }
        
                if (chosenEffect != null)
                {
                    // Self-hit effects keep their size; other impacts are scaled to the
                    // overclocked radius.
                    if (!isSelfHit)
                    {
                        ChangeParticleSizeToRadius(chosenEffect);
                    }
                    
                    PlayParticleEffect(worldHitPosition, normal, chosenEffect);
                    
                    if (!hitSelf)
                    {
                        if (_isLocalPlayerWeapon || distanceFromCam < 180)
                        {
                            if (Config.Current.Graphics.Lighting.PlasmaImpactLights &&
                                Config.Current.Graphics.Lighting.ValidateQualityForWeaponImp())
                            {
                                // The light sits above the surface by 0.25 plus 20% of the current
                                // radius, e.g. radius 8 gives 1.85 units along the normal.
                                BlinkingLights.StartLight(worldHitPosition + normal * (0.25f + _currentExplosionRadius * 0.2f),
                                    UpdateImpactLight, InitImpactLight);
                            }
                        }
                    }
                }

                if (specialEffect != null)
                {
                    PlayParticleEffect(worldHitPosition, normal, specialEffect);
                }
            }

            // The splash-cube or shield effect needs an actual damaged target that is not the
            // shooter, within 120 units unless local.
            if ((_isLocalPlayerWeapon || distanceFromCam < 120) && hitTarget && !hitSelf && ParticleTracker.InBounds())
            {
                PlaySecondaryHitEffect(worldHitPosition, hitCubeWorldPosition, hitCube);
            }
        }


        // The main impact sound plays for every hit, independent of camera distance.
        GameObject audioObject = gameObjectPool.Use(ImpactAudioObjectName, 1, null, OnAudioPrefabInit);

        // For the spectated player, the sound is pulled toward the weapon: 75% of the way for cube
        // hits, 12.5% otherwise.
        if (IsSpectatedPlayersWeapon())
        {
            if (hitCube != null)
            {
                audioObject.transform.position = Vector3.Lerp(worldHitPosition, transform.position, 0.75f);
            }
            else
            {
                audioObject.transform.position = Vector3.Lerp(worldHitPosition, transform.position, 0.125f);
            }
        }
        else
        {
            audioObject.transform.position = worldHitPosition;
        }

        PlayImpactSound(audioObject, hitCube, targetType);

        // Tower and team base hits spawn a large protonivity effect near the hit cube, using the
        // shooter team's protonivity.
        if (targetType == TargetType.FusionTower || targetType == TargetType.TeamBase)
        {
            int usersTeam = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);
            ProtonivityHitEffects.TrySpawn(
                ProtonivityHitType.Large, 
                _gameStats.GetProtonivityForTeam(TargetType.FusionTower, usersTeam), 
                usersTeam,
                hitCubeWorldPosition + UnityEngine.Random.insideUnitSphere * 0.1f, Quaternion.identity);
        }
    }

    /// <summary>
    /// Colours the impact light for the shooter's team and enemy status.
    /// </summary>
    private void InitImpactLight(Light light)
    {
        TeamColourUtility.ColourLight(_playerTeamsContainer.IsOnEnemyTeam(TargetType.Player, _ownerId), light, _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId));
    }

    /// <summary>
    /// Fades intensity and range by lifetime: at 0.3 s with a total of 0.667 s, intensity factor is
    /// 1 - 0.3 / 0.734 ≈ 0.59 and range factor 1 - 0.3 / 1.047 ≈ 0.71; after the total lifetime the
    /// light is switched off.
    /// </summary>
    private void UpdateImpactLight(Light light, float lifeTime, float deltaSec)
    {
        float totalLifeTime = 0.667f;

        if (_isMegaWeapon || _isAprilFoolsWeapon)
        {
            totalLifeTime = 0.725f;
        }
        
        float value = 1 - (lifeTime / (totalLifeTime * 1.1f));
        float maxLifeTime = 1 - Mathf.Min(1, lifeTime / (totalLifeTime * 1.57f));

        // Night battles use a slightly brighter light and a larger range offset (10 instead of 8).
        if (LobbyClientUnity.nightBattle)
        {
            light.intensity = 46 * value;
            light.range = (_currentExplosionRadius * _explosionRadiusModifier + 10) * maxLifeTime;
        }
        else
        {
            light.intensity = 44.5f * value;
            light.range = (_currentExplosionRadius * _explosionRadiusModifier + 8) * maxLifeTime;
        }

        if (lifeTime > totalLifeTime)
        {
            light.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pool initialiser for impact audio objects: starts inactive, disables itself after 3 seconds
    /// and recycles into the numbered pool.
    /// </summary>
    private void OnAudioPrefabInit(GameObject go)
    {
        go.SetActive(false);
        DisableAfterTime dat = go.AddComponent<DisableAfterTime>();
        dat.life = 3;
        AutoRecycleBehaviour comp = go.AddComponent<AutoRecycleBehaviour>();
        comp.SetNumberedPool(gameObjectPool, 1);
    }

    /// <summary>
    /// Spawns the splash-cube prefab on the hit cube, or the electroplate prefab when that cube has
    /// shields, choosing the enemy variant when enemy effects are used.
    /// </summary>
    private void PlaySecondaryHitEffect(Vector3 worldHitPosition, Vector3 hitCubeWorldPosition, InstantiatedCube hitCube)
    {
        bool hitShield = false;

        if (hitCube != null && hitCube.shields > 0)
        {
            hitShield = true;
        }

        GameObject prefabToCreate = _useEnemyEffects ?
            (!hitShield ? _SecondaryImpactPrefab_E : _SecondaryImpactElectroplatePrefab_E) :
            (!hitShield ? _SecondaryImpactPrefab : _SecondaryImpactElectroplatePrefab);

        var prefab = gameObjectPool.Use(prefabToCreate, null, AddRecycleOnInit);
        var prefabTransform = prefab.transform;

        prefab.SetActive(true);

        // Unshielded hits face from the cube towards the hit point; shielded hits point up along
        // the line from the weapon to the hit point, each jittered by a small random offset.
        if (!hitShield)
        {
            prefabTransform.position = hitCubeWorldPosition + UnityEngine.Random.insideUnitSphere * 0.04f;
            prefabTransform.rotation = Quaternion.LookRotation(worldHitPosition - hitCubeWorldPosition);
        }
        else
        {
            prefabTransform.position = hitCubeWorldPosition + UnityEngine.Random.insideUnitSphere * 0.075f;
            prefabTransform.up = (worldHitPosition - transform.position).normalized;
        }

        prefab.particleSystem.Play(true);
    }

    private void PlayParticleEffect(Vector3 worldHitPosition, Vector3 upNormal, GameObject explObj)
    {
        explObj.SetActive(true);

        Transform explObjTransform = explObj.transform;
        explObjTransform.position = worldHitPosition;
        explObjTransform.up = upNormal;
        ParticleSystem sys = explObj.particleSystem;
        // Simulating to time 0 with restart resets a reused pooled effect before it plays again.
        sys.Simulate(0, true, true);
        sys.Play(true);
    }

    /// <summary>
    /// Adds and initialises a scaler once per pooled instance, then scales by the current radius
    /// relative to the base radius, without the modifier or flight-time falloff.
    /// </summary>
    private void ChangeParticleSizeToRadius(GameObject effectInstance)
    {
        VFXExplosionScaler scaler = effectInstance.GetComponent<VFXExplosionScaler>();

        if (scaler == null)
        {
            VFXExplosionScaler createdScaler = effectInstance.AddComponent<VFXExplosionScaler>();
            scaler = createdScaler;
            scaler.Initialize(effectInstance);
        }

        scaler.ChangeScalar(_currentExplosionRadius, _explosionRadius);
    }

    /// <summary>
    /// Fusion-shield hits use the dedicated explosion when one is loaded; everything else uses the
    /// friendly or enemy impact prefab.
    /// </summary>
    protected override GameObject GetHitEffect(TargetType targetType, bool isEnemy)
    {
        if (targetType == TargetType.FusionShield && _fusionShieldExplosionPrefab != null)
        {
            return _fusionShieldExplosionPrefab;
        }

        if (isEnemy)
        {
            return _weaponHitEffects.successfulImpactPrefab_E;
        }

        return _weaponHitEffects.successfulImpactPrefab;
    }

    /// <summary>
    /// Fires when the trigger is held or a fire was queued, the rectifier is off and the weapon
    /// manager allows it.
    /// </summary>
    public override void WeaponUpdate(float deltaTime)
    {
        base.WeaponUpdate(deltaTime);

        var isTriggerPulled = cubeInput.Fire || fireQueued;
        if (isTriggerPulled &&
            !_isRectifying &&
            weaponManager != null &&
            weaponManager.CanFire(this))
        {
            fireCommand.Execute();

            // Starts at most one pending second shot at a time.
            if (secondPlasmaShot.fireTwice && !_secondShotQueued)
            {
                TaskRunner.Instance.Run(FireSecondShot());
            }
        }
    }

    /// <summary>
    /// Waits the second-shot delay plus a Gaussian deviation with a random sign, e.g. 0.125 s ±
    /// about 0.011 s for the mega weapon, then fires again unless the weapon was destroyed or the
    /// rectifier became active.
    /// </summary>
    private IEnumerator FireSecondShot()
    {
        _secondShotQueued = true;

        // randomized plasma shot delay
        yield return WaitCache.GetWait(secondPlasmaShot.secondFireDelay + MathUtility.RandomGausianDistribution() * secondPlasmaShot.secondFireDeviation * Mathf.Sign(UnityEngine.Random.Range(-1f, 1f)));

        _secondShotQueued = false;

        if (!_isDestroyed && !_isRectifying)
        {
            FireWeapon();
        }
    }

    private void PlayFiringSound()
    {
        _plasmaCannonAudio.PlayFireSound(_ownerId, weaponStats.Level, _effects.AudioFire,
            gameObject);
    }

    /// <summary>
    /// Chooses the impact sound: fusion shield without a cube, electroplate for a shielded cube,
    /// otherwise the explosion sound plus, for the spectated shooter, the player-cube sound.
    /// </summary>
    private void PlayImpactSound(GameObject audioObj, InstantiatedCube hitCube, TargetType targetType)
    {
        audioObj.SetActive(true);

        if (targetType == TargetType.FusionShield && hitCube == null)
        {
            _plasmaCannonAudio.PlayExplosionSound(_effects.AudioImpactFusionShield, audioObj, 0.93f, 0.95f);
            return;
        }

        bool hitShield = hitCube != null && hitCube.shields > 0;

        if (hitShield)
        {
            // Both pitch bounds of the electroplate sound are multiplied by modifier 210001 of the
            // owner.
            var localDelay = modifiers.GetModifierValue(_ownerId, 210001);
            
            if (IsSpectatedPlayersWeapon())
            {
                _plasmaCannonAudio.PlayExplosionSound(_effects.AudioImpactFeedbackElectroplate, audioObj, 0.9f * localDelay, 0.925f * localDelay);
            }
            else
            {
                _plasmaCannonAudio.PlayExplosionSound(_effects.AudioImpactElectroplate, audioObj, 0.9f * localDelay, 0.925f * localDelay);
            }
        }
        else
        {
            PlayExplosionSound(audioObj, _isMegaWeapon);

            // The player-cube sound only plays when the spectated player owns this weapon and a
            // cube was hit.
            if (_spectateTarget.spectatedPlayerId == _ownerId && hitCube != null)
            {
                PlayHitByPlayerSound(audioObj, hitCube);
            }
        }
    }

    /// <summary>
    /// Plays the cube explosion at a per-variant pitch range scaled by modifier 210000: with a
    /// value of 1, the normal weapon plays at 0.98 to 1.02 and the mega at 0.875 to 0.925.
    /// </summary>
    private void PlayExplosionSound(GameObject explObj, bool mega)
    {
        var localDelay = modifiers.GetModifierValue(_ownerId, 210000);
            
        if (mega)
        {
            _plasmaCannonAudio.PlayExplosionSound(_effects.AudioImpactCube, explObj, 0.875f * localDelay, 0.925f * localDelay);
        }
        else if (_isAprilFoolsWeapon)
        {
             _plasmaCannonAudio.PlayExplosionSound(_effects.AudioImpactCube, explObj, 0.725f * localDelay, 0.75f * localDelay);
        }
        else
        {
            _plasmaCannonAudio.PlayExplosionSound(_effects.AudioImpactCube, explObj, 0.98f * localDelay, 1.02f * localDelay);
        }
    }

    /// <summary>
    /// Uses the pitch set in Start as the lower bound, scaled by modifier 210000, with a fixed
    /// upper bound of 1.
    /// </summary>
    private void PlayHitByPlayerSound(GameObject audioObj, InstantiatedCube hitCube)
    {
        var localDelay = modifiers.GetModifierValue(_ownerId, 210000);
            
        _plasmaCannonAudio.PlayExplosionSound(_effects.AudioImpactPlayerCube, audioObj, hitAudioPitch * localDelay, 1f);
    }

    /// <summary>
    /// The charge sound is timed to the weapon manager's actual refire period.
    /// </summary>
    private void PlayChargeSound()
    {
        _plasmaCannonAudio.PlayChargeSound(weaponManager.actualRefirePeriod, PlasmaCannonStatic.ChargeLoopSound, PlasmaCannonStatic.ChargeFinishedSound);
    }

    internal override float GetMaxRange()
    {
        return _maxRange;
    }

    #region IProjectileWeapon
    /// <summary>
    /// Lifetime and range reported to projectiles come from the component values copied in
    /// InitWeaponVariables.
    /// </summary>
    public float maxProjectileLifetime => maxTime;
    public float maxProjectileRange => _maxRange;
    #endregion

    /// <summary>
    /// Overclocked full damage, as last set by LevelUp.
    /// </summary>
    internal int CurrentDamage()
    {
        return _currentOcDamage;
    }

    /// <summary>
    /// Reapplies team-specific visuals on recolour; the trail material is cleared first, so only
    /// team id 250 ends up with a special trail.
    /// </summary>
    public void OnMachineRecoloured(bool isEnemy, int colourTeamId)
    {
        _specialTrailMat = null;
        
        // For colour team id 250, friendly and enemy share the same loaded shield-hit and
        // projectile prefabs.
        if (colourTeamId == 250)
        {
            _specialTrailMat = AssetBundleContainer.LoadMaterial("PlasmaProjectileTrailBeamMat_G", "YellowTeamContent");
            specialWeaponEffects._SuccessfulImpactShieldsPrefab = specialWeaponEffects._SuccessfulImpactShieldsPrefab_E = AssetBundleContainer.LoadGameObject("ShieldHit01_New_YLW", "YellowTeamContent");
            specialWeaponEffects.projectilePrefab = specialWeaponEffects.projectilePrefab_E = AssetBundleContainer.LoadGameObject("PlasmaProjectile_L5_YLW", "YellowTeamContent");
        }
        else if (LobbyClientUnity.isHalloweenBattle)
        {
            // In Halloween battles, every plasma prefab is replaced with a friendly and an enemy
            // bundle variant.
            const string BUNDLE_NAME = "halloween_content";
            
            _SecondaryImpactPrefab = AssetBundleContainer.LoadGameObject("Plasma_splash_cube_L5_GRN", BUNDLE_NAME);
            _SecondaryImpactPrefab_E = AssetBundleContainer.LoadGameObject("Plasma_splash_cube_L5_ORNG", BUNDLE_NAME);
            _SecondaryImpactElectroplatePrefab = AssetBundleContainer.LoadGameObject("ShieldHit01_New_GRN", BUNDLE_NAME);
            _SecondaryImpactElectroplatePrefab_E = AssetBundleContainer.LoadGameObject("ShieldHit01_New_ORNG", BUNDLE_NAME);
            
            _weaponHitEffects.projectilePrefab = AssetBundleContainer.LoadGameObject("PlasmaProjectile_L5_GRN", BUNDLE_NAME);
            _weaponHitEffects.projectilePrefab_E = AssetBundleContainer.LoadGameObject("PlasmaProjectile_L5_ORNG", BUNDLE_NAME);
            _weaponHitEffects.successfulImpactPrefab = AssetBundleContainer.LoadGameObject("PlasmaCannon_explosion_L5_GRN", BUNDLE_NAME);
            _weaponHitEffects.successfulImpactPrefab_E = AssetBundleContainer.LoadGameObject("PlasmaCannon_explosion_L5_ORNG", BUNDLE_NAME);
            
            _weaponHitEffects.protoniumHitPrefab = AssetBundleContainer.LoadGameObject("Plasma_splash_cube_L5_GRN", BUNDLE_NAME);
            _weaponHitEffects.protoniumHitPrefab_E = AssetBundleContainer.LoadGameObject("Plasma_splash_cube_L5_ORNG", BUNDLE_NAME);

            
            _weaponHitEffects.fusionShieldHitPrefab = AssetBundleContainer.LoadGameObject("ShieldHit01_New_GRN", BUNDLE_NAME);
            _weaponHitEffects.fusionShieldHitPrefab_E = AssetBundleContainer.LoadGameObject("ShieldHit01_New_ORNG", BUNDLE_NAME);

            if (_useEnemyEffects)
            {
                _fusionShieldExplosionPrefab = AssetBundleContainer.LoadGameObject("Plasma_FS_Hit_L5_ORNG", BUNDLE_NAME);
            }
            else
            {
                _fusionShieldExplosionPrefab = AssetBundleContainer.LoadGameObject("Plasma_FS_Hit_L5_GRN", BUNDLE_NAME);
            }

            // Double-shot weapons get the L6 muzzle flash variant here instead of L5.
            if (secondPlasmaShot.fireTwice)
            {
                _effects.MuzzleFlashPrefab = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_L6_GRN", BUNDLE_NAME);
                _effects.MuzzleFlashPrefab_E = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_L6_ORNG", BUNDLE_NAME);
            }
            else
            {
                _effects.MuzzleFlashPrefab = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_L5_GRN", BUNDLE_NAME);
                _effects.MuzzleFlashPrefab_E = AssetBundleContainer.LoadGameObject("Plasma_MuzzleFlash_L5_ORNG", BUNDLE_NAME);
            }
        }
    }

    /// <summary>
    /// Resetting the shot count restarts the muzzle flash alternation when the weapon is
    /// re-enabled.
    /// </summary>
    internal override void OnDisable()
    {
        base.OnDisable();
        _shotCount = 0;
    }

    /// <summary>
    /// Clears any queued fire and resets the shot parity whenever the rectifier state changes.
    /// </summary>
    internal void SetRectifierStatus(bool active)
    {
        if (fireQueued)
        {
            fireQueued = false;
        }

        _isRectifying = active;
        _shotCount = 0;
    }

    /// <summary>
    /// One candidate per hit target; a class rather than a struct so entries in the dictionaries
    /// can be updated in place.
    /// </summary>
    private class CubesHitData
    {
        public int playerId;
        public int damage;
        public InstantiatedCube cubeHit;
        public bool isSplash;
    }
}
