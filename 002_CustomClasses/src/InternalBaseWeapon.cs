/*
 * Drives a turret weapon's shared behaviour: it aims the horizontal and vertical pivots toward an
 * aim point within move limits and at a capped speed, spaces out shots, spawns pooled muzzle
 * flashes and lights, and applies recoil, impact force and camera shake. Construction copies
 * references from a BaseWeapon. InjectDependencies must precede SetOwner, because SetOwner reads
 * the injected containers. SetOwner should precede Start, because Start preallocates the flash
 * prefab for the team SetOwner resolved and compares the owner id. Afterwards OnEnable/OnDisable
 * register the weapon with the weapon manager, per-frame updates aim remote weapons and track
 * velocity, and subclasses implement FireWeapon and call BaseFireWeapon.
 */
using UnityEngine;
using Simulation;
using System;
using System.Collections;
using System.Collections.Generic;
using CustomClasses.Simulation;
using System.Linq;
using CustomClasses;
using Framework.ES;
using Riptide;
using Svelto.Command;
using Svelto.DataStructures;
using Svelto.IoC;

abstract class InternalBaseWeapon : IInternalWeapon, IComponent
{
    [Inject(true)]
    protected GameObjectPoolsSim gameObjectPools { get; private set; }
    public bool isDestroyed { get { return _isDestroyed; } }
    internal int Level { get { return weaponStats.Level; } }
    public int OwnerID { get { return _ownerId; } }
    public int MachineID { get { return _machineId; } }
    /// <summary>
    /// Read live from the shared weaponry status on every access, keyed by owner, so it is
    /// meaningful only after SetOwner has set _ownerId.
    /// </summary>
    public bool FireStatusEnabled { get { return _weaponryStatus.GetFiringStatus(_ownerId); } }

    /// <summary>
    /// Both ids stay -1 until SetOwner assigns them.
    /// </summary>
    protected int _ownerId = -1;
    protected int _machineId = -1;
    /// <summary>
    /// Starts at float.MinValue so lastFireTime reads as far in the past before the first shot;
    /// BaseFireWeapon updates it.
    /// </summary>
    private float _lastFireTime = float.MinValue;
    /// <summary>
    /// _velocity and _rotationVelocity are smoothed estimates written by CalculateVelocity on each
    /// WeaponUpdate.
    /// </summary>
    private Vector3 _velocity = Vector3.zero;
    private Vector3 _rotationVelocity = Vector3.zero;

    /// <summary>
    /// Raised by BaseFireWeapon with the firing player id; the empty delegate lets it be invoked
    /// with no subscribers.
    /// </summary>
    internal event System.Action<int> OnFireWeapon = delegate { };
    internal bool fireQueued;
    /// <summary>
    /// True from construction until OnEnable runs after Start, and again after OnDisable; AimWeapon
    /// does nothing while it is set.
    /// </summary>
    protected bool _isDestroyed = true;
    internal IWeaponManager weaponManager;
    public Transform transform;
    public GameObject gameObject;
    internal WeaponInfo weaponStats;
    [MarkForDisposal]
    internal WeaponAccuracy accuracy;

    protected bool _zoomed;
    protected bool _isLocalPlayerWeapon;
    protected bool _isRemote;
    protected bool _useEnemyEffects;
    protected bool _isEnemyTeam;

    [MarkForDisposal]
    protected GameObjectPool gameObjectPool;
    [MarkForDisposal]
    protected ZoomMode _zoomMode;
    [MarkForDisposal]
    protected RemoteClientWeaponFire _remoteWeaponFire;
    [MarkForDisposal]
    protected WeaponEffects _effects;
    protected WeaponHitEffects _weaponHitEffects;
    [MarkForDisposal]
    protected SpecialWeaponEffects specialWeaponEffects = new SpecialWeaponEffects();
    [MarkForDisposal]
    protected CameraShake _cameraShake;
    [MarkForDisposal]
    protected WeaponRaycast _weaponRaycast;

    /*Used to avoid weapon updates running before weapon has initialized (OnEnable is called before Start()). */
    protected bool _isInitialized;
    /// <summary>
    /// Local pivot rotations captured in InitializeWeapon; UpdateWeaponAim restores them before
    /// applying the current angles, so rotation is rebuilt each time instead of accumulating.
    /// </summary>
    Quaternion _initialHorizRot;
    Quaternion _initialVertRot;
    /// <summary>
    /// Multiplier on aim speed, updated by UpdateModifiers through the owner's modifier listener.
    /// </summary>
    float _rotationSpeedModifier = 1f;
    /// <summary>
    /// Target and current pivot angles are in radians; UpdateWeaponAim keeps the current angles
    /// within [-π, π].
    /// </summary>
    float _targetHorizAngle;
    float _targetVertAngle;
    float _currHorizAngle;
    float _currVertAngle;
    protected float _totalAccuracy;
    /// <summary>
    /// Previous samples for CalculateVelocity's finite differences; rotation is stored as Euler
    /// degrees.
    /// </summary>
    Vector3 _lastPosition;
    Vector3 _lastRotation;
    /// <summary>
    /// Countdown behind hitLastFrame.
    /// </summary>
    int _hitCount;
    /// <summary>
    /// Muzzle forward captured after each applied aim pass; returned by GetFiringDirection.
    /// </summary>
    protected Vector3 _firingDirection;
    protected MountMode _mountingMode;
    [MarkForDisposal]
    protected WeaponMoveLimits moveLimits;
    [MarkForDisposal]
    public Transform _HorizontalTransform;
    [MarkForDisposal]
    public Transform _VerticalTransform;

    protected Vector2 _shakeMultipliers;
    protected bool _isReady;
    protected bool largeAimOffset;
    protected int qualityLevel;
    /// <summary>
    /// Counts AimWeapon calls; seeded randomly in the constructor so the every-ninetieth-call
    /// updates of different weapons fall on different frames.
    /// </summary>
    private int _forceRotationTick;
    /// <summary>
    /// Network time before which OnFireWeaponCmd ignores fire commands; 0 until the first shot.
    /// </summary>
    private double _serverTimeFiredAt;

    protected MachineRootContainer _machineRootContainer { get; private set; }
    protected MachinesContainer _altMachineContainer { get; private set; }
    protected RigidbodyDataContainer _rigidbodyDataContainer { get; private set; }
    protected NetworkMachineManager _machineManager { get; private set; }
    protected PlayerTeamsContainer _playerTeamsContainer { get; private set; }
    protected LivePlayersContainer _livePlayersContainer { get; private set; }
    protected DrivingSeatsContainer _drivingSeatsContainer { get; private set; }
    protected ICubeDamagePropagator _damagePropagator { get; private set; }
    protected GameStatsContainer _gameStats { get; private set; }
    protected PlayerModifierContainer modifiers { get; private set; }
    protected CritHealContainer _critHealContainer { get; private set; }
    protected PlayerMachineGroundedTester _machineGroundedTester { get; private set; }
    protected SpectateTarget _spectateTarget { get; private set; }
    protected PlayerWeaponryStatus _weaponryStatus { get; private set; }
    protected CameraHelper _cameraHelper { get; private set; }
    protected ICommandFactory _commandFactory { get; private set; }
    [Inject(true)]
    protected IMonoBehaviourFactory _monoBehaviourFactory { get; private set; }

    [MarkForDisposal]
    internal CubeInput cubeInput { get; private set; }

    protected virtual void OnDependenciesInjected() { }

    /// <summary>
    /// Stores the scene services the weapon relies on; SetOwner and Start dereference several of
    /// them, so this must run first. A failure in the subclass hook is logged rather than thrown,
    /// and the references assigned above stay in place.
    /// </summary>
    internal void InjectDependencies(
		GameObjectPool gameObjectPool, 
		ZoomMode zoomMode,
        MachineRootContainer machineRootContainer,
        MachinesContainer machinesContainer,
		RigidbodyDataContainer rigidbodyDataContainer, 
		NetworkMachineManager machineManager,
		RemoteClientWeaponFire remoteWeaponfire, 
        LivePlayersContainer livePlayersContainer,
        PlayerTeamsContainer playerTeamsContainer,
        DrivingSeatsContainer drivingSeatsContainer,
        ICubeDamagePropagator damagePropagator,
        GameStatsContainer gameStats,
        CritHealContainer critHealContainer,
        PlayerMachineGroundedTester machineGroundedTester,
        SpectateTarget spectateTarget,
        PlayerWeaponryStatus playerWeaponryStatus,
        PlayerModifierContainer modifierContainer,
        CameraHelper cameraHelper,
        ICommandFactory commandFactory)
    {
		this.gameObjectPool = gameObjectPool;
		_zoomMode = zoomMode;

        _machineManager = machineManager;
        _rigidbodyDataContainer = rigidbodyDataContainer;
        _machineRootContainer = machineRootContainer;
        _altMachineContainer = machinesContainer;
        _remoteWeaponFire = remoteWeaponfire;

        _livePlayersContainer = livePlayersContainer;
        _drivingSeatsContainer = drivingSeatsContainer;
        _playerTeamsContainer = playerTeamsContainer;
        _damagePropagator = damagePropagator;
        _gameStats = gameStats;
        _critHealContainer = critHealContainer;
        _commandFactory = commandFactory;
        _gameStats = gameStats;
        _machineGroundedTester = machineGroundedTester;
        _spectateTarget = spectateTarget;
        _weaponryStatus = playerWeaponryStatus;
        modifiers = modifierContainer;
        _cameraHelper = cameraHelper;

        try { OnDependenciesInjected(); } catch (Exception e) { Utility.Console.LogError(e); }
    }

    /// <summary>
    /// Base weapons report no need for full-quality rotation; subclasses may override.
    /// </summary>
    public virtual bool needsFullQualityRotation { get { return false; } }
    /// <summary>
    /// Grid cell of the weapon and the cells its bounds cover, both filled by InitializeWeapon and
    /// unset before it.
    /// </summary>
    public Byte3 gridPos { get; private set; }

    public HashSet<Byte3> occupiedCells { get; private set; }

    /// <summary>
    /// Keeps the shake multipliers for ApplyCameraShake (x scales duration, y scales magnitude) and
    /// copies the weapon's references from the BaseWeapon.
    /// </summary>
    internal InternalBaseWeapon(BaseWeapon bw, float shakeMultDuration, float shakeMultMagnitude)
    {
        _shakeMultipliers = new Vector2(shakeMultDuration, shakeMultMagnitude);
        InitWeaponVariables(bw);
        //Offset each cannon's per frame CPU cost
        _forceRotationTick = UnityEngine.Random.Range(0, 120); 
    }

    internal virtual void LevelUp(OverclockerLevelData levelData)
    {

    }

    /// <summary>
    /// Camera.main must exist when the weapon is built, since GetComponent is called on it
    /// directly; a new CubeInput component is added to the weapon's GameObject each time this runs.
    /// </summary>
    void InitWeaponVariables(BaseWeapon bw)
    {
        transform = bw.transform;
        gameObject = bw.gameObject;
        moveLimits = bw.MoveLimits;
        weaponStats = bw.WeaponStats;
        accuracy = bw.Accuracy;
        _effects = bw.Effects;
        _mountingMode = bw.MountingMode;
        _HorizontalTransform = bw.HorizontalTransform;
        _VerticalTransform = bw.VerticalTransform;
        _cameraShake = Camera.main.GetComponent<CameraShake>();
        cubeInput = bw.gameObject.AddComponent<CubeInput>();
    }

    internal void SetOwner(int ownerPlayerId, int machineId)
    {
        _ownerId = ownerPlayerId;
        _machineId = machineId;

        // Local ownership decides zoom tracking and fire-command creation; a weapon counts as
        // remote only in multiplayer when it is not the local player's.
        _isLocalPlayerWeapon = _playerTeamsContainer.IsMe(_ownerId, TargetType.Player);
        _isRemote = !_isLocalPlayerWeapon && WorldSwitching.IsMultiplayer();

        // The team id is read here so the INotifyMachineRecoloured hook below receives it.
        int originalTeamId = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);

        _isEnemyTeam = _playerTeamsContainer.IsOnEnemyTeam(TargetType.Player, _ownerId);
        // Enemy weapons use the _E effect prefabs wherever effects are resolved.
        _useEnemyEffects = _isEnemyTeam;

        if (_isLocalPlayerWeapon)
            _zoomMode.OnZoomModeChange += ZoomChanged;

        // fireCommand exists only for the local player's weapons or in single player; elsewhere
        // the property stays null.
        if (_isLocalPlayerWeapon || WorldSwitching.IsSingleplayer())
        {
            fireCommand = _commandFactory.Build<FireWeaponCommand>(new object[] { this, _ownerId });
        }

        // This subclass hook and OnSetOwner below are wrapped, so their failures are logged and
        // the rest of the setup still completes.
        try { FixEffects(); }
        catch (Exception e)
        {
            Utility.Console.LogError(new Exception("FixEffects fail on " + gameObject.name + ".", e));
        }

        if (this is INotifyMachineRecoloured)
        {
            INotifyMachineRecoloured recoloured = this as INotifyMachineRecoloured;
            recoloured.OnMachineRecoloured(_useEnemyEffects, originalTeamId);
        }

        // UpdateModifiers handles this same id and routes its value into _rotationSpeedModifier.
        modifiers.AddListener(_ownerId, 110001, UpdateModifiers, false);

        try { OnSetOwner(_ownerId, machineId); }
        catch (Exception e) { Utility.Console.LogError(e); }
    }

    protected virtual void OnSetOwner(int ownerPlayerId, int machineId) { }
    protected virtual void FixEffects() { }

    /// <summary>
    /// Order matters: pools are preallocated, InitializeWeapon fetches _weaponRaycast, and only
    /// then is _isInitialized set and OnEnable replayed, because the guard ignored earlier OnEnable
    /// calls. The aim subscription needs _weaponRaycast, so it must follow InitializeWeapon. Only
    /// the local player's weapons subscribe; the others are aimed from WeaponUpdate.
    /// </summary>
    internal void Start(BaseWeapon bw)
    {
        try { PreallocateEffectPools(); }
        catch (Exception e) { Utility.Console.LogError(new Exception(string.Format("Crash inside PreallocateEffectPools in {0}.", this.GetType()), e)); }
        
        InitializeWeapon();
        _isInitialized = true;
        OnEnable();
        if (_ownerId == _playerTeamsContainer.localPlayerId)
        {
            _weaponRaycast.OnAimPointUpdated += AimWeapon;
        }
        // Cached once here; InstantiateMuzzleFlash later uses it to gate flashes.
        qualityLevel = QualitySettingsUtility.qualityLevel;
    }

    /// <summary>
    /// Registers with the manager and resets both current angles to zero, which together with the
    /// stored initial rotations returns the turret to its rest pose on the next aim pass.
    /// </summary>
    internal virtual void OnEnable()
    {
        if (_isInitialized)
        {
            if (weaponManager != null)
                weaponManager.RegisterWeapon(this);

            _currHorizAngle = 0f;
            _currVertAngle = 0f;
            _isDestroyed = false;
        }
    }

    /// <summary>
    /// Unregisters and clears hit state and any queued shot; setting hitLastFrame to false only
    /// decrements the counter, so _hitCount is then forced to 0.
    /// </summary>
    internal virtual void OnDisable()
    {
        if (_isInitialized)
        {
            if (weaponManager != null)
                weaponManager.UnregisterWeapon(this, false);

            lastFrameHitCube = null;
            hitLastFrame = false;
            _hitCount = 0;
            _isDestroyed = true;
            fireQueued = false;
        }
    }

    /// <summary>
    /// Unregisters with the flag set to true, unlike OnDisable, which passes false.
    /// </summary>
    internal virtual void OnBehaviourDestroyed()
    {
        if (_isInitialized)
        {
            if (weaponManager != null)
                weaponManager.UnregisterWeapon(this, true);
        }
    }
    
    internal virtual void ZoomChanged(ZoomType zoomType, float zoomAmount)
    {
        _zoomed = zoomType == ZoomType.Zoomed ? true : false;
    }

    /// <summary>
    /// Warms the pool with one muzzle flash, or two when a second flash location exists, matching
    /// what InstantiateMuzzleFlash takes per shot. The prefab depends on _useEnemyEffects, so
    /// SetOwner should already have run. Only the plain prefab is warmed, not any override
    /// ResolvePrefab may later return.
    /// </summary>
    internal virtual void PreallocateEffectPools()
    {
        int preallocationCount = 1;

        if (_effects.SecondMuzzleFlashLocation != null)
        {
            preallocationCount = 2;
        }

        if (_useEnemyEffects)
        {
            gameObjectPool.Preallocate(_effects.MuzzleFlashPrefab_E, preallocationCount, AddRecycleOnInitDontColor);
        }
        else
        {
            gameObjectPool.Preallocate(_effects.MuzzleFlashPrefab, preallocationCount, AddRecycleOnInitDontColor);
        }
    }

    /// <summary>
    /// Fires only after SetReady and only once network time has passed the stored cooldown. The
    /// cooldown is set even when FireWeapon threw. Example: a rail gun firing at time 10.0 ignores
    /// commands until 13.0; a plasma cannon waits 1 s and an instant projectile weapon 0.05 s.
    /// Other weapon types never advance the timestamp, so this check does not space their shots.
    /// </summary>
    internal void OnFireWeaponCmd()
    {
        if (!_isReady)
            return;

        double currentSimTime = NetworkTime.Time;
        if (_serverTimeFiredAt < currentSimTime)
		{
			try
			{
				FireWeapon();
			}
			catch (Exception e)
			{
				Utility.Console.LogError(e);
			}

            if (this is InternalInstantProjectileWeapon)
            {
                _serverTimeFiredAt = currentSimTime + 0.05;
            }
            else if (this is InternalPlasmaCannon)
            {
                _serverTimeFiredAt = currentSimTime + 1;
            }
            else if (this is InternalRailGun)
            {
                _serverTimeFiredAt = currentSimTime + 3;
            }
        }
    }

    /// <summary>
    /// Reads the weapon's grid cell from CubeGridLocation, copies that cell's bounds-occupied cells
    /// from the machine map into a HashSet, records position and pivot rotations, and finds the
    /// machine's WeaponRaycast. Any exception is logged and skips the remaining steps, leaving
    /// later fields unset.
    /// </summary>
    protected virtual void InitializeWeapon()
    { 
        try
        {
            CubeGridLocation cgl = transform.gameObject.GetComponent<CubeGridLocation>();
            gridPos = cgl.gridLocation;

            FasterList<Byte3> occCells = _machineManager.GetMachineMap(TargetType.Player, cgl.playerId, cgl.machineId).GetCellAt(gridPos).info.boundsOccupiedCells;

            occupiedCells = new HashSet<Byte3>();
            foreach (Byte3 bo in occCells)
            {
                occupiedCells.Add(bo);
            }

            _lastPosition = transform.position;
            _initialHorizRot = _HorizontalTransform.localRotation;

            if (_VerticalTransform != null)
                _initialVertRot = _VerticalTransform.localRotation;

            _weaponRaycast = FindWeaponRaycastOnMachine();

            // Plasma cannons get a fixed raycast range of 275; every other type uses its stat
            // range.
            if (this is InternalPlasmaCannon)
            {
                _weaponRaycast.SetMaxRange(275f);
            }
            else
            {
                _weaponRaycast.SetMaxRange(weaponStats.ProjectileRange);
            }

        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Only id 110001 is handled; any other id is ignored.
    /// </summary>
    private void UpdateModifiers(int id, float value)
    {
        switch (id)
        {
            case 110001:
                _rotationSpeedModifier = value;
                break;
        }
    }

    /// <summary>
    /// Until this runs, OnFireWeaponCmd, AimWeapon and SendFireCommand all return early.
    /// </summary>
    internal void SetReady()
    {
        _isReady = true;
    }

    /// <summary>
    /// Expects the WeaponRaycast on the machine root object that GameUtility returns.
    /// </summary>
    WeaponRaycast FindWeaponRaycastOnMachine()
    {
        GameObject go = GameUtility.GetMachineRoot(transform);

        return go.GetComponent<WeaponRaycast>();
    }

    /// <summary>
    /// Skipped while destroyed, before SetReady, or when time scale is zero. When the owner's aim
    /// status is off, the aim point is replaced by one 100 units along the driving seat's forward
    /// and 0.2048 below it, so the turret settles facing ahead.
    /// </summary>
    internal virtual void AimWeapon(Vector3 aimPoint, float deltaTime)
    {
        if (_isDestroyed)
            return;
        if (!_isReady)
            return;
        if (Time.timeScale == 0.0f)
            return;
        
        if (!_weaponryStatus.GetAimStatus(_ownerId))
        {
            Transform ds = _drivingSeatsContainer.GetDrivingSeat(TargetType.Player, _ownerId, _machineId);

            aimPoint = transform.position + ds.forward * 100 + ds.up * -0.2048f;
        }
        
        // The full aim solve runs every call in single player, and otherwise only when the camera
        // is within stopRotationDistance of the owner's machine or the counter hits a multiple of
        // 90. With the tick seeded at 37, a distant turret first updates after 53 skipped calls,
        // then every 90 calls. Both flags are cleared so each pass recomputes them.
        if (WorldSwitching.IsSingleplayer() || _forceRotationTick++ % 90 == 0 || _cameraHelper.GetDistanceFromMachine(TargetType.Player, _ownerId, false) < stopRotationDistance)
        {
            largeAimOffset = false;
            changingAimQuickly = false;

            if (_mountingMode == MountMode.MountVertical)
            {
                AimWeaponVerticalMount(aimPoint);
            }
            else if (_mountingMode == MountMode.MountHorizontal)
            {
                AimWeaponHorizontalMount(aimPoint);
            }

            UpdateWeaponAim(deltaTime);
            _firingDirection = GetMuzzleForward();
        }
    }

    /// <summary>
    /// Converts the target direction into the weapon's local space and derives target angles in
    /// radians. Yaw: the target is flattened onto local XZ; the acos of its dot with forward gives
    /// the unsigned angle, and the sign of its x picks the side, so a target 45° to the right gives
    /// +π/4, clamped to the horizontal limits. Pitch: acos of the dot between the direction and its
    /// flattened copy gives the elevation, signed by y and clamped. It is then negated, because a
    /// positive Unity rotation about the right axis tilts forward downward.
    /// </summary>
    protected void AimWeaponVerticalMount(Vector3 aimPoint)
    {
        Vector3 targetDirection = aimPoint - _VerticalTransform.position;
        Quaternion worldToLocal = Quaternion.Inverse(transform.rotation);
        Vector3 localTarget = worldToLocal * targetDirection;

        if (_HorizontalTransform != null)
        {
            Vector3 forwardDir = localTarget;
            forwardDir.y = 0.0f; 
            forwardDir.Normalize();

            float dotRight = Vector3.Dot(forwardDir, Vector3.right);
            dotRight = Math.Sign(dotRight);

            float dotForward = Vector3.Dot(forwardDir, Vector3.forward);
            dotForward = Mathf.Clamp(dotForward, -1.0f, 1.0f);

            float angleForward = Mathf.Acos(dotForward) * dotRight;

            float minHorizAngleRads = moveLimits.MinHorizAngle * Mathf.Deg2Rad;
            float maxHorizAngleRads = moveLimits.MaxHorizAngle * Mathf.Deg2Rad;

            angleForward = _targetHorizAngle = Mathf.Clamp(angleForward, minHorizAngleRads, maxHorizAngleRads);
        }

        if (_VerticalTransform != null)
        {
            Vector3 referenceRight = localTarget;
            Vector3 flattendActualRight = referenceRight;
            flattendActualRight.y = 0;
            flattendActualRight.Normalize();
            referenceRight.Normalize();

            float dotUp = Vector3.Dot(Vector3.up, referenceRight);
            dotUp = Mathf.Sign(dotUp);

            float dotHoriz = Vector3.Dot(referenceRight, flattendActualRight);
            dotHoriz = Mathf.Clamp(dotHoriz, -1.0f, 1.0f);

            float angleUp = Mathf.Acos(dotHoriz) * dotUp;

            float minVertAngleRads = moveLimits.MinVerticalAngle * Mathf.Deg2Rad;
            float maxVertAngleRads = moveLimits.MaxVerticalAngle * Mathf.Deg2Rad;
            angleUp = Mathf.Clamp(angleUp, minVertAngleRads, maxVertAngleRads);

            angleUp = _targetVertAngle = angleUp * -1;
        }

        largeAimOffset = true;
    }

    /// <summary>
    /// For weapons mounted on their side. Yaw is measured in the local XY plane as the angle from
    /// up, signed by the negated sign of x. Pitch is measured in the local YZ plane as the angle
    /// from up, signed by the negated sign of z. Each is clamped in degrees against the limits and
    /// stored in radians. largeAimOffset is raised when either remaining change exceeds half the
    /// aim speed for this frame; for example, AimSpeed 90 over 0.02 s gives 0.9°, about 0.0157 rad.
    /// </summary>
    protected void AimWeaponHorizontalMount(Vector3 aimPoint)
    {
        Vector3 targetDirection = aimPoint - _VerticalTransform.position;
        Quaternion worldToLocal = Quaternion.Inverse(transform.rotation);
        Vector3 localTarget = worldToLocal * targetDirection;
        float maxDegChange = Mathf.Clamp(weaponStats.AimSpeed * 0.5f, 0f, 180f) * Time.deltaTime * Mathf.Deg2Rad;

        if (_HorizontalTransform != null)
        {
            Vector3 forwardDir = localTarget;
            forwardDir.z = 0.0f;
            forwardDir.Normalize();

            float angleRight = Vector3.Angle(forwardDir, Vector3.up);
            float dotRight = Vector3.Dot(forwardDir, Vector3.right);
            dotRight = Mathf.Sign(dotRight) * -1;

            float amountOfRotation = Mathf.Abs((angleRight * Mathf.Deg2Rad) - Mathf.Abs(_currHorizAngle));
            largeAimOffset |= amountOfRotation > maxDegChange;

            angleRight = Mathf.Clamp(angleRight * dotRight, moveLimits.MinHorizAngle, moveLimits.MaxHorizAngle);
            angleRight = _targetHorizAngle = angleRight * Mathf.Deg2Rad;
        }

        if (_VerticalTransform != null)
        {
            Vector3 upDir = localTarget;
            upDir.x = 0.0f;
            upDir.Normalize();

            float angleUp = Vector3.Angle(upDir, Vector3.up);
            float dotUp = Vector3.Dot(upDir, Vector3.forward);
            dotUp = Mathf.Sign(dotUp) * -1;

            float amountOfRotation = Mathf.Abs((angleUp * Mathf.Deg2Rad) - Mathf.Abs(_currVertAngle));
            largeAimOffset |= amountOfRotation > maxDegChange;

            angleUp = Mathf.Clamp(angleUp * dotUp, moveLimits.MinVerticalAngle, moveLimits.MaxVerticalAngle);
            angleUp = _targetVertAngle = angleUp * Mathf.Deg2Rad;
        }
    }

    /// <summary>
    /// Steps the current angles toward the targets at the aim speed and applies them. Nothing
    /// changes for a zero time step, when the owner's rotation status is off, or in multiplayer
    /// when the camera is over 450 units from the owner's machine. Example: AimSpeed 120, deltaTime
    /// 0.02 and modifier 1 allow 2.4° (about 0.042 rad) per call, and verticalRotationMult scales
    /// the vertical step.
    /// </summary>
    protected void UpdateWeaponAim(float deltaTime)
    {
        if (deltaTime <= float.Epsilon)
        {
            return;
        }


        if (!_weaponryStatus.GetRotationStatus(_ownerId))
        {
            return;
        }

        if (WorldSwitching.IsMultiplayer())
        {
            if (_cameraHelper.GetDistanceFromMachine(TargetType.Player, _ownerId, false) > 450f)
            {
                return;
            }
        }

        float maxDegChangeFromSpeed = Mathf.Clamp(weaponStats.AimSpeed, 0f, 360f) * deltaTime * Mathf.Deg2Rad * _rotationSpeedModifier;
        float maxVerticalDegChange = maxDegChangeFromSpeed * verticalRotationMult;
        const float twoPi = Mathf.PI * 2;
        float addToHorizonal = twoPi * Mathf.Sign(_targetHorizAngle);
        float addToVertical = twoPi * Mathf.Sign(_targetVertAngle);
        // A limit span over 359° means the pivot can spin freely, so the path through ±π is also
        // considered.
        bool horizontalFullOrbitalRotation = moveLimits.MaxHorizAngle - moveLimits.MinHorizAngle > 359f;
        bool verticalFullOrbitalRotation = moveLimits.MaxVerticalAngle - moveLimits.MinVerticalAngle > 359f;

        float diff1 = _targetHorizAngle - _currHorizAngle;
        if (horizontalFullOrbitalRotation)
        {
            // This is the path the other way round the circle. Example: target 3.0, current -3.0
            // gives a direct diff of 6.0, but the alternative 3.0 - 6.283 + 3.0 = -0.283 is
            // shorter and is used.
            addToHorizonal = _targetHorizAngle - addToHorizonal - _currHorizAngle;
            if (Mathf.Abs(addToHorizonal) < Mathf.Abs(diff1))
            {
                diff1 = addToHorizonal;
            }
        }

        // cap towards target
        if (diff1 < -maxDegChangeFromSpeed || diff1 > maxDegChangeFromSpeed)
        {
            // Steps beyond the limit are clipped to it and flag changingAimQuickly.
            diff1 = maxDegChangeFromSpeed * Mathf.Sign(diff1);
            changingAimQuickly = true;
        }

        float diff2 = _targetVertAngle - _currVertAngle;
        if (verticalFullOrbitalRotation)
        {
            addToVertical = _targetVertAngle - addToVertical - _currVertAngle;
            if (Mathf.Abs(addToVertical) < Mathf.Abs(diff2))
            {
                diff2 = addToVertical;
            }
        }

        // cap towards target
        if (diff2 < -maxVerticalDegChange || diff2 > maxVerticalDegChange)
        {
            diff2 = maxVerticalDegChange * Mathf.Sign(diff2);
            changingAimQuickly = true;
        }


        // Set the rotation speed
        float sqrRotationVelocity = (diff1 * diff1 + diff2 * diff2) /
                (deltaTime * deltaTime) * Mathf.Rad2Deg * Mathf.Rad2Deg;
        // Squared angular speed in degrees²/s² for this step: a 0.042 rad horizontal step over
        // 0.02 s is about 120°/s, stored as roughly 14400. A NaN result leaves the previous value.
        if (!float.IsNaN(sqrRotationVelocity))
        {
            this.sqrRotationVelocity = sqrRotationVelocity;
        }

        _currHorizAngle += diff1;
        _currVertAngle += diff2;

        // Wrapping keeps the angles in [-π, π]; continuing the example, -3.0 - 0.283 = -3.283
        // becomes 3.0.
        if (Mathf.Abs(_currHorizAngle) > Mathf.PI) _currHorizAngle -= twoPi * Mathf.Sign(_currHorizAngle);
        if (Mathf.Abs(_currVertAngle) > Mathf.PI) _currVertAngle -= twoPi * Mathf.Sign(_currVertAngle);


        // Each pivot is reset to its initial pose and then rotated by the full current angle about
        // its own axis in world space.
        if (_HorizontalTransform != null)
        {
            _HorizontalTransform.localRotation = _initialHorizRot;
        }

        if (_VerticalTransform != null) {
            _VerticalTransform.localRotation = _initialVertRot;
        }
        
        if (_HorizontalTransform != null)
            _HorizontalTransform.Rotate(_HorizontalTransform.up, _currHorizAngle * Mathf.Rad2Deg, Space.World);
        
        if (_VerticalTransform != null)
            _VerticalTransform.Rotate(_VerticalTransform.right, _currVertAngle * Mathf.Rad2Deg, Space.World);
    }

    /// <summary>
    /// Adds a random sideways deviation: a perpendicular unit vector is spun by a random angle
    /// around the shot direction and scaled by the tangent of _totalAccuracy degrees times a
    /// Gaussian sample. Example: an accuracy of 2° gives tan ≈ 0.035; with a unit direction, a
    /// sample of 1 tilts the shot by about 2° and a sample of 2 by about 4°.
    /// </summary>
    protected virtual Vector3 CalculateProjectileAccuracy(Vector3 in_dir)
    {
        float randomGaus = MathUtility.RandomGausianDistribution();
        float randomAngle = MathUtility.RandomRotation();

        float tanShootAngle = Mathf.Tan(_totalAccuracy * Mathf.Deg2Rad);

        Vector3 normVector = NormalVector(in_dir);
        Vector3 deviationNormVector = Quaternion.AngleAxis(randomAngle, in_dir) * normVector;

        Vector3 deviationVector = tanShootAngle * randomGaus * deviationNormVector;

        return (in_dir + deviationVector).normalized;
    }
    
    /// <summary>
    /// Returns a unit vector perpendicular to dir. For a unit dir, the cross with up has squared
    /// length sin²θ of its angle to vertical, so below 0.1 (within about 18° of vertical) the cross
    /// with forward is used instead, which avoids a near-zero vector.
    /// </summary>
    protected Vector3 NormalVector(Vector3 dir)
    {
        Vector3 normVector = Vector3.Cross(dir, Vector3.up);
        if (normVector.sqrMagnitude < 0.1f)
        {
            normVector = Vector3.Cross(dir, Vector3.forward);
        }
        return normVector.normalized;
    }

    /// <summary>
    /// Estimates linear and angular velocity from the change since the previous call and blends
    /// each 50/50 with the old estimate. Euler differences over 180° are wrapped, so yaw moving
    /// from 350° to 10° counts as +20° rather than -340°; at 0.02 s that sample is 1000°/s before
    /// blending.
    /// </summary>
    void CalculateVelocity(float deltaTime)
    {
        if (deltaTime <= float.Epsilon)
        {
            return;
        }

        float fixedFPS = 1.0f / deltaTime;

        Vector3 newPosition = transform.position;
        Vector3 posDif = (newPosition - _lastPosition);
        _lastPosition = newPosition;
        Vector3 newVelocity = posDif * fixedFPS;
        _velocity = _velocity * 0.5f + newVelocity * 0.5f;

        Vector3 rotDif = (transform.rotation.eulerAngles - _lastRotation);
        _lastRotation = transform.rotation.eulerAngles;
        for (int i = 0; i < 3; i++)
        {
            if (Mathf.Abs(rotDif[i]) > 180)
            {
                rotDif[i] = rotDif[i] - (360.0f * Mathf.Sign(rotDif[i])); 
            }
        }

        Vector3 newRotVelocity = rotDif * fixedFPS;
        _rotationVelocity = _rotationVelocity * 0.5f + newRotVelocity * 0.5f;
    }

    /// <summary>
    /// Pool init callback: builds each MonoBehaviour under the object through the factory,
    /// deactivates the object, attaches an AutoRecycleBehaviour tied to this weapon's pool, and
    /// adds CountAsParticle.
    /// </summary>
    protected void AddRecycleOnInit(GameObject go)
    {
        foreach (MonoBehaviour mono in go.GetComponentsInChildren<MonoBehaviour>())
            _monoBehaviourFactory.Build(mono);

        AddRecycleOnInitDontCount(go);

        go.AddComponent<CountAsParticle>();
    }
    
	/// <summary>
	/// Same recycle setup without factory building or the particle marker.
	/// </summary>
	protected void AddRecycleOnInitDontCount(GameObject go)
	{
		go.SetActive(false);

		AutoRecycleBehaviour autoRecycle = go.AddComponent<AutoRecycleBehaviour>();
		autoRecycle.SetPool(gameObjectPool);
	}

    /// <summary>
    /// Used for muzzle flashes: tags every child ParticleSystem with DontTeamColor before the usual
    /// recycle setup.
    /// </summary>
    protected void AddRecycleOnInitDontColor(GameObject go)
    {
        ParticleSystem[] effectsComponents = go.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particleComponent in effectsComponents)
        {
            CustomTags.AddHandler(particleComponent.gameObject, CustomTagEnum.DontTeamColor);
        }
        AddRecycleOnInit(go);
    }

    /// <summary>
    /// Spawns at most one flash per frame for this weapon. None is spawned at quality 0; for
    /// non-local weapons at quality 1 or outside ParticleTracker bounds; beyond 75 units from the
    /// camera; or when hidden or zoomed. The prefab comes from specialWeaponEffects.ResolvePrefab,
    /// with _E variants for enemy effects.
    /// </summary>
    internal virtual void InstantiateMuzzleFlash(float distanceToCamera, Vector3 positionOffset)
    {
        if (qualityLevel == 0 || (qualityLevel == 1 && !_isLocalPlayerWeapon))
            return;
        if (distanceToCamera > 75.0f)
            return;
        if (_lastMuzzleFrame == TimeC.framesSinceSceneStart)
            return;
        if (!_isLocalPlayerWeapon && !ParticleTracker.InBounds())
            return;

        if (isHidden || _zoomed)
            return;

        GameObject muzzleFlashPrefab = null;

        if (_useEnemyEffects)
        {
            muzzleFlashPrefab = specialWeaponEffects.ResolvePrefab(_effects.MuzzleFlashPrefab_E, specialWeaponEffects.MuzzleFlashPrefab_E);
        }
        else
        {
            muzzleFlashPrefab = specialWeaponEffects.ResolvePrefab(_effects.MuzzleFlashPrefab, specialWeaponEffects.MuzzleFlashPrefab);
        }

        if (muzzleFlashPrefab != null)
        {
            GameObject muzzleFlashInstance1 = null, muzzleFlashInstance2 = null;
            // Both instances are taken up front; the second plays after SecondEffectDelay through
            // a coroutine and stamps the frame again when it does.
            muzzleFlashInstance1 = gameObjectPool.Use(muzzleFlashPrefab, null, AddRecycleOnInitDontColor);
            if (_effects.SecondMuzzleFlashLocation != null)
            {
                muzzleFlashInstance2 = gameObjectPool.Use(muzzleFlashPrefab, null, AddRecycleOnInitDontColor);
            }

            // If the pool yields nothing, the frame is not stamped, so another attempt can happen
            // in the same frame.
            if (muzzleFlashInstance1 == null)
            {
                Utility.Console.LogError(new NullReferenceException("muzzle flash instance 1 == null"));
                return;
            }

            PlayMuzzleFlash(_effects.MuzzleFlashLocation, muzzleFlashInstance1, positionOffset);
            
            if (muzzleFlashInstance2 != null)
            {
                TaskRunner.Instance.Run(
                      PlayAfterDelay(_effects.SecondEffectDelay, () =>
                      {
                          PlayMuzzleFlash(_effects.SecondMuzzleFlashLocation, muzzleFlashInstance2, positionOffset);
                          _lastMuzzleFrame = TimeC.framesSinceSceneStart;
                      })
                  );
            }
        }

        _lastMuzzleFrame = TimeC.framesSinceSceneStart;
    }

    internal virtual bool UseMuzzleFlashLight { get { return false; } }

    /// <summary>
    /// Parents the flash to the vertical pivot so it follows barrel pitch, places it at the
    /// location plus offset, and plays its cached ParticleSystem including children. A light is
    /// added only when the owner is being spectated, the subclass enables UseMuzzleFlashLight, and
    /// the view is not zoomed.
    /// </summary>
    private void PlayMuzzleFlash(Transform positionTransform, GameObject muzzleFlash, Vector3 positionOffset)
    {
        if (positionTransform != null && muzzleFlash != null)
        {
            muzzleFlash.SetActive(true);
            Transform muzzleFlashTransform = muzzleFlash.transform;
            muzzleFlashTransform.parent = _VerticalTransform;
            muzzleFlashTransform.localPosition = Vector3.zero;
            muzzleFlashTransform.localRotation = Quaternion.identity;
            muzzleFlashTransform.position = positionTransform.position + positionOffset;

            GlobalCache.GetEffect<ParticleSystem>(muzzleFlash).Play(true);

            if (_spectateTarget.spectatedPlayerId == _ownerId && UseMuzzleFlashLight && !_zoomed)
            {
                CustomClasses.BlinkingLights.StartLight(
                        muzzleFlashTransform.position,
                        (light, lifeTime, deltaSec) => UpdateMuzzleFlashLight(light, lifeTime, deltaSec, muzzleFlash.transform),
                        InitMuzzleFlashLight
                    );
            }
        }
    }
    

    /// <summary>
    /// Team colour first, then blended 24% toward white.
    /// </summary>
    protected virtual void InitMuzzleFlashLight(Light light)
    {
        TeamColourUtility.ColourLight(_playerTeamsContainer.IsOnEnemyTeam(TargetType.Player, _ownerId), light, _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId));
        light.color = Color.Lerp(light.color, Color.white, 0.24f);
    }

    /// <summary>
    /// The light fades over 0.1 s of lifeTime and is deactivated once alpha drops below zero.
    /// levelScale has a floor of 0.25; Level 5 gives 0.5, intensity 12.5 and range 2.125. At Level
    /// 11 the scale doubles after intensity is set, so only the range grows: intensity 15.5, range
    /// 2.55.
    /// </summary>
    protected virtual void UpdateMuzzleFlashLight(Light light, float lifeTime, float deltaSec, Transform attachedToTransform)
    {
        float animTime = lifeTime / 0.1f;
        float alpha = 1.0f - animTime;
        float levelScale = Mathf.Max(Level * 0.1f, 0.25f);

        light.intensity = 10 + (5 * levelScale);
        if (Level == 11)
            levelScale *= 2;
        light.range = 2.0f + (0.25f * levelScale);
        light.transform.position = attachedToTransform.position + (attachedToTransform.forward * 0.1f);

        if (alpha < 0.0f)
        {
            light.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Waits on a cached wait object only when the delay is positive; otherwise the callback runs
    /// on the first step.
    /// </summary>
    protected IEnumerator PlayAfterDelay(float delay, Action callback)
    {
        if (delay > 0)
            yield return WaitCache.GetWait(delay);
        
        callback();
        yield break;
    }

    /// <summary>
    /// Impulse along the barrel's forward, scaled by RecoilForce and applied at the vertical
    /// pivot's position, so it can also turn the machine. A missing rigidbody is skipped, and
    /// exceptions are logged.
    /// </summary>
    internal virtual void ApplyRecoil()
    {
        try
        {
            Rigidbody rb = _rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, _ownerId, _machineId);

            if (rb != null)
            {
                rb.AddForceAtPosition(_VerticalTransform.forward * weaponStats.RecoilForce, _VerticalTransform.position, ForceMode.Impulse);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    internal virtual void ApplyImpactForce(Rigidbody rb, Vector3 direction, Vector3 hitPosition)
    {
        ApplyImpactForceToRigidBodyCommand iFR = new ApplyImpactForceToRigidBodyCommand(rb, direction, weaponStats.ProjectileImpactForce, hitPosition);
        iFR.Execute();
    }

    /// <summary>
    /// Shake from the effect settings, scaled by the constructor multipliers and clamped to at most
    /// 2 s and magnitude 4; a duration of 0.5 with multiplier 3 gives 1.5, while multiplier 5 would
    /// be capped at 2.
    /// </summary>
    internal virtual void ApplyCameraShake()
    {
        float duration = Mathf.Clamp(_effects.CameraShakeDuration * _shakeMultipliers.x, 0, 2);
        float magnitude = Mathf.Clamp(_effects.CameraShakeMag * _shakeMultipliers.y, 0, 4);

        _cameraShake.StartShake(duration, magnitude);
    }

    /// <summary>
    /// Implemented by each weapon type; OnFireWeaponCmd calls it after checking readiness and
    /// cooldown.
    /// </summary>
    protected abstract void FireWeapon();

    /// <summary>
    /// Weapons not owned by the local player are aimed here at the raycast's target point; local
    /// ones are driven by the OnAimPointUpdated subscription made in Start.
    /// </summary>
    public virtual void WeaponUpdate(float deltaTime)
    {
        if (_ownerId != _playerTeamsContainer.localPlayerId)
        {
            AimWeapon(_weaponRaycast.targetPoint, deltaTime);
        }

        CalculateVelocity(deltaTime);
    }

    /// <summary>
    /// Decrements the hit countdown once per late update; see hitLastFrame.
    /// </summary>
    public virtual void WeaponLateUpdate(float deltaTime)
    {
        hitLastFrame = false;
    }

    /// <summary>
    /// Subclasses call this when a shot goes off, to stamp lastFireTime and notify OnFireWeapon
    /// listeners.
    /// </summary>
    protected void BaseFireWeapon(int firingPlayer)
    {
        _lastFireTime = Time.time;
        OnFireWeapon(firingPlayer);
    }

    internal static readonly string ImpactAudioObjectName = "ImpactAudio";

    /// <summary>
    /// When no muzzle location is configured, logs and falls back to the weapon's own position, or
    /// zero without a transform.
    /// </summary>
    internal Vector3 GetMuzzlePosition()
    {
        if (_effects != null && _effects.MuzzleFlashLocation != null)
        {
            return _effects.MuzzleFlashLocation.position;
        }
        else
        {
            Debug.LogException(new System.Exception("MuzzleFlashLocation not set up"));
            return transform == null ? Vector3.zero : transform.position;
        }
    }

    internal Vector3 GetSecondMuzzlePosition()
    {
        if (_effects != null && _effects.SecondMuzzleFlashLocation != null)
        {
            return _effects.SecondMuzzleFlashLocation.position;
        }
        else
        {
            Debug.LogException(new System.Exception("SecondMuzzleFlashLocation not set up"));
            return transform == null ? Vector3.zero : transform.position;
        }
    }

    /// <summary>
    /// Any exception from the lookup is logged and the weapon's forward is used instead.
    /// </summary>
    internal Vector3 GetMuzzleForward()
    {
        try
        {
            return _effects.MuzzleFlashLocation.forward;
        }
        catch (Exception)
        {
            Debug.LogException(new System.Exception("MuzzleFlashLocation not set up"));
        }

        return transform == null ? Vector3.zero : transform.forward;
    }

    internal Vector3 GetFiringDirection()
    {
        return _firingDirection;
    }
    
    internal virtual int GetMaxDamageInflicted()
    {
        return weaponStats.DamageInflicted;
    }

    internal virtual float GetMaxRange()
    {
        return weaponStats.ProjectileRange;
    }
    
    /// <summary>
    /// Groups hits by machine owner; List.Sort is not stable, so the order within one owner may
    /// change.
    /// </summary>
    internal void OrderCubesByOwner(ref List<HitCubeInfo> destroyedCubes)
    {
        destroyedCubes.Sort((a, b) => a.machineOwner.CompareTo(b.machineOwner));
    }

    /// <summary>
    /// Set from outside; only InstantiateMuzzleFlash reads it, to suppress flashes.
    /// </summary>
    internal bool isHidden { private get; set; }

    /// <summary>
    /// Frame of the last muzzle flash, which limits flashes to one per frame.
    /// </summary>
    int _lastMuzzleFrame = 0;

    internal virtual float totalAccuracy { set { _totalAccuracy = value; } }

    internal Vector3 velocity
    {
        get
        {
            return _velocity;
        }
    }

    internal Vector3 rotationVelocity
    {
        get
        {
            return _rotationVelocity;
        }
    }

    internal float lastFireTime
    {
        get { return _lastFireTime; }
    }

    public bool changingAimQuickly { get; protected set; }

    public float sqrRotationVelocity { get; private set; }

    /// <summary>
    /// Sends the fire payload through the client command for the target kind: players, team bases
    /// and fusion towers each have their own command, and any other target sends nothing. Nothing
    /// is sent before SetReady, and reliable delivery is the default.
    /// </summary>
    protected virtual void SendFireCommand(TargetType targetType, WeaponFireDependency dependency, MessageSendMode sendMode = MessageSendMode.Reliable)
    {
        if (!_isReady)
            return;

        switch (targetType)
        {
            case TargetType.Player:
                _commandFactory.Execute<WeaponFireClientCommand>((cmd) =>
                {
                    cmd.Inject(dependency);
                    cmd.SetSendMode(sendMode);
                });
                break;
            case TargetType.TeamBase:
                _commandFactory.Execute<FireWeaponAtBaseClientCommand>((cmd) =>
                {
                    cmd.Inject(dependency);
                    cmd.SetSendMode(sendMode);
                });
                break;
            case TargetType.FusionTower:
                _commandFactory.Execute<FireWeaponAtTowerClientCommand>((cmd) =>
                {
                    cmd.Inject(dependency);
                    cmd.SetSendMode(sendMode);
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hits on players, bases, towers or the environment use the resolved successful-impact prefab,
    /// the _E one when isEnemy. Nothing returns null, and any other type gets the plain
    /// impactPrefab, which has no enemy variant.
    /// </summary>
    protected virtual GameObject GetHitEffect(TargetType targetType, bool isEnemy)
    {
        if (isEnemy)
        {
            switch (targetType)
            {
                case TargetType.Player:
                case TargetType.TeamBase:
                case TargetType.FusionTower:
                case TargetType.Environment:
                    return specialWeaponEffects.ResolvePrefab(_weaponHitEffects.successfulImpactPrefab_E, specialWeaponEffects.successfulImpactPrefab_E);
                case TargetType.Nothing:
                    return null;
                default:
                    return _weaponHitEffects.impactPrefab;
            }
        }

        switch (targetType)
        {
            case TargetType.Player:
            case TargetType.TeamBase:
            case TargetType.FusionTower:
            case TargetType.Environment:
                return specialWeaponEffects.ResolvePrefab(_weaponHitEffects.successfulImpactPrefab, specialWeaponEffects.successfulImpactPrefab);
            case TargetType.Nothing:
                return null;
            default:
                return _weaponHitEffects.impactPrefab;
        }
    }

    /// <summary>
    /// Extra effect for bases and towers (protonium hit) and for fusion shields; null for
    /// everything else.
    /// </summary>
    protected virtual GameObject GetSpecialHitEffect(TargetType targetType, bool isEnemy)
    {
        if (isEnemy)
        {
            switch (targetType)
            {
                case TargetType.TeamBase:
                case TargetType.FusionTower:
                    return _weaponHitEffects.protoniumHitPrefab_E;
                case TargetType.FusionShield:
                    return _weaponHitEffects.fusionShieldHitPrefab_E;
                default:
                    return null;
            }
        }

        switch (targetType)
        {
            case TargetType.TeamBase:
            case TargetType.FusionTower:
                return _weaponHitEffects.protoniumHitPrefab;
            case TargetType.FusionShield:
                return _weaponHitEffects.fusionShieldHitPrefab;
            default:
                return null;
        }
    }

    /// <summary>
    /// True for the local player's own weapon, or for a spectated player on the local team.
    /// </summary>
    protected bool IsSpectatedPlayersWeapon()
    {
        return _isLocalPlayerWeapon || (_spectateTarget.spectatedPlayerId == _ownerId && _playerTeamsContainer.IsOnMyTeam(TargetType.Player, _ownerId));
    }

    /// <summary>
    /// Local weapons are never culled; others count as out of range only when both the owning
    /// machine and the hit point are over 235 units from the camera.
    /// </summary>
    protected bool IsOutOfRenderDistance(Vector3 hitPosition)
    {
        if (_isLocalPlayerWeapon)
            return false;

        return (_cameraHelper.GetDistanceFromMachine(TargetType.Player, _ownerId, false) > 235f && _cameraHelper.GetDistanceFromPoint(hitPosition, false, 4f) > 235f);
    }

    /// <summary>
    /// Camera distance below which AimWeapon updates every call instead of every ninetieth.
    /// </summary>
    protected float stopRotationDistance = 110.0f;

    /// <summary>
    /// Scales the per-step vertical limit in UpdateWeaponAim relative to the horizontal one.
    /// </summary>
    protected float verticalRotationMult = 1.0f;

    internal float hitAudioPitch = 1.0f;

    /// <summary>
    /// Setting true loads a countdown of 2 and setting false decrements it. Because
    /// WeaponLateUpdate sets false every frame, a hit reads true for the rest of that frame and the
    /// next one. Example: a hit in frame 1 sets 2, the late update makes it 1 (still true in frame
    /// 2), and the next late update makes it 0.
    /// </summary>
    internal bool hitLastFrame
    {
        get
        {
            return _hitCount > 0;
        }
        set
        {
            if (value)
            {
                _hitCount = 2;
            }
            else
            {
                _hitCount--;
            }
        }
    }
    /// <summary>
    /// Base weapons never report healing; subclasses may override.
    /// </summary>
    internal virtual bool healedLastFrame
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Built in SetOwner only for the local player's weapons or in single player; null otherwise.
    /// </summary>
    protected ICommand fireCommand { get; private set; }

		public InstantiatedCube lastFrameHitCube { get; protected set; }

    /// <summary>
    /// Uses Unity's overloaded equality, so this also becomes true once the GameObject has been
    /// destroyed, not only when the field is null.
    /// </summary>
    public bool removedFromWorld
		{
            get
            {
                return gameObject == null;
            }
		}
}
