using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// The shield of one electroplate cube. Hits on the cube drain the shield before the cube's
    /// health. After a hit the shield waits rechargeTime seconds and then fills back up over
    /// rechargeTime; once drained to nothing it waits chargingDisabledTime instead.
    /// </summary>
    internal sealed class InternalElectroplate
    {
        const float MAX_VFX_DISTANCE = 150f;
        const float WARNING_SHARE = 0.25f;

        readonly ElectroplateCube _view;

        MachineSpawnDispatcher _spawnDispatcher;
        PlayerTeamsContainer _playerTeamsContainer;
        ElectroplatesManager _electroplatesManager;
        SpectateTarget _spectateTarget;

        int _ownerId = -1;
        int _machineId;
        bool _registered;
        bool _subscribedToTick;
        int _baseMaxShields;
        float _shieldMultiplier = 1f;
        float _shields;
        float _rechargeStartTime;
        float _lastTickTime;
        bool _recharging;
        bool _warningPlaying;

        public InstantiatedCube cube { get; private set; }

        public float distanceFromCamera { private get; set; }

        public InternalElectroplate(ElectroplateCube view)
        {
            _view = view;
        }

        public void InjectDependencies(MachineSpawnDispatcher spawnDispatcher, PlayerTeamsContainer playerTeamsContainer, ElectroplatesManager electroplatesManager,
                                       SpectateTarget spectateTarget, HealthTracker healthTracker)
        {
            _spawnDispatcher = spawnDispatcher;
            _playerTeamsContainer = playerTeamsContainer;
            _electroplatesManager = electroplatesManager;
            _spectateTarget = spectateTarget;

            _spawnDispatcher.onSpawnedIn += HandleOnSpawnedIn;
            _spawnDispatcher.onRespawnedIn += HandleOnSpawnedIn;
            SubscribeToTick();
        }

        public void LevelUp(OverclockerLevelData levelData)
        {
            _shieldMultiplier = levelData.electroplateShield;
            if (cube != null)
                cube.maxShields = Mathf.CeilToInt(_baseMaxShields * _shieldMultiplier);
        }

        public void OnEnable()
        {
            SubscribeToTick();
        }

        public void OnDisable()
        {
            if (_subscribedToTick)
            {
                _view.OnElectroPlateTick -= Tick;
                _subscribedToTick = false;
            }
            StopWarning();
        }

        public void OnDestroy()
        {
            OnDisable();
            if (_spawnDispatcher != null)
            {
                _spawnDispatcher.onSpawnedIn -= HandleOnSpawnedIn;
                _spawnDispatcher.onRespawnedIn -= HandleOnSpawnedIn;
            }
            if (_registered)
            {
                _electroplatesManager.RemoveElectroplate(_ownerId, _machineId, this);
                _registered = false;
            }
        }

        public void PerformDamageAbsorption(InstantiatedCube hitCube, ShieldDamageDependency dependency)
        {
            if (hitCube != cube || _shields <= 0f)
                return;

            int absorbed = Mathf.Min(Mathf.CeilToInt(_shields), dependency.damage);
            dependency.Absorb(absorbed);
            SetShields(_shields - absorbed);

            _view.StopRechargingSound();
            _recharging = false;
            if (_shields <= 0f)
            {
                _rechargeStartTime = NetworkTime.FloatTime + _view.chargingDisabledTime;
                if (IsWatchedByLocalPlayer())
                    _view.PlayZeroShieldsSoundFeedback();
                else
                    _view.PlayZeroShieldsSound();
            }
            else
                _rechargeStartTime = NetworkTime.FloatTime + _view.rechargeTime;
        }

        void HandleOnSpawnedIn(SpawnInParamaters data)
        {
            GameObject board = data.preloadedMachine.machineBoard;
            if (board == null || !_view.transform.IsChildOf(board.transform))
                return;

            CubeGridLocation location = _view.GetComponentInParent<CubeGridLocation>();
            if (location == null)
                return;

            MachineCell cell = data.preloadedMachine.machineMap.GetCellAt(location.gridLocation);
            if (cell == null || cell.info == null)
                return;

            if (!_registered)
            {
                _ownerId = data.playerId;
                _machineId = data.machineId;
                cube = cell.info;
                _baseMaxShields = cube.maxShields;
                cube.maxShields = Mathf.CeilToInt(_baseMaxShields * _shieldMultiplier);
                _electroplatesManager.AddElectroplate(_ownerId, _machineId, this);
                _registered = true;
            }

            _recharging = false;
            SetShields(cube.maxShields);
        }

        void Tick(float networkTime)
        {
            float deltaTime = networkTime - _lastTickTime;
            _lastTickTime = networkTime;
            if (cube == null || cube.maxShields <= 0 || _shields >= cube.maxShields || networkTime < _rechargeStartTime)
                return;

            if (!_recharging)
            {
                _recharging = true;
                _view.StartRechargingSound();
            }

            float refill = cube.maxShields * Mathf.Max(0f, deltaTime) / Mathf.Max(_view.rechargeTime, 0.01f);
            SetShields(Mathf.Min(cube.maxShields, _shields + refill));
            if (_shields >= cube.maxShields)
            {
                _recharging = false;
                _view.StopRechargingSound();
            }
        }

        void SetShields(float shields)
        {
            _shields = Mathf.Max(0f, shields);
            cube.shields = Mathf.FloorToInt(_shields);
            cube.hasShield = cube.shields > 0;

            float share = cube.maxShields > 0 ? _shields / cube.maxShields : 0f;
            if (distanceFromCamera < MAX_VFX_DISTANCE)
                _view.UpdateShieldVFX(share, 1f);

            if (share < WARNING_SHARE && IsWatchedByLocalPlayer())
                StartWarning();
            else
                StopWarning();

            _electroplatesManager.NotifyShieldUpdated(_ownerId, _machineId);
        }

        bool IsWatchedByLocalPlayer()
        {
            return _playerTeamsContainer.IsMe(_ownerId, TargetType.Player) || _spectateTarget.spectatedPlayerId == _ownerId;
        }

        void StartWarning()
        {
            if (_warningPlaying)
                return;
            _warningPlaying = true;
            _view.PlayZeroShieldWarningLoop();
        }

        void StopWarning()
        {
            if (!_warningPlaying)
                return;
            _warningPlaying = false;
            _view.StopZeroShieldWarningLoop();
        }

        void SubscribeToTick()
        {
            if (_subscribedToTick)
                return;
            _view.OnElectroPlateTick += Tick;
            _subscribedToTick = true;
            _lastTickTime = NetworkTime.FloatTime;
        }
    }
}
