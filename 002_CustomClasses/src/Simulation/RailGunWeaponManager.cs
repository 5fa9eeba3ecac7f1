/*
 * Drives the charge-and-fire cycle shared by all rail guns on one machine. Tick, called each
 * frame, runs a four-state machine. Idle starts a charge once the lobby screen has closed.
 * Charging advances a timer that readies guns one by one in level order. Charged fires the head of
 * _chargedWeapons on a fresh press of fire, and Delayed enforces a pause before the next shot.
 * Register and Unregister keep the sorted weapon list and the total charge period in step, while
 * modifier listeners set up in SetOwner rescale any charge in progress.
 */
using System;
using System.Collections.Generic;
using CustomClasses;
using CustomClasses.Utils;
using Svelto.DataStructures;
using UnityEngine;
using Utility;

namespace Simulation
{
    internal class RailGunWeaponManager : IWeaponManager, IOverclockable
    {
        /// <summary>
        /// Per-stage charge times: index 0 is the long first stage of a full cycle and each later
        /// index the short stage for the next gun; the first n entries summed give
        /// _totalChargeDuration for n guns.
        /// </summary>
        internal static readonly float[] groupFirePeriod = new float[] { 10.67f, 0.3f, 0.3f, 0.3f, 0.3f, 0.3f };

        /// <summary>
        /// Manual reload durations indexed by the number of uncharged guns minus one, so refilling
        /// more guns takes longer, e.g. one missing gun uses 7.25 and three missing use 9.
        /// </summary>
        internal static readonly float[] reloadDuration = new float[] { 7.25f, 8.05f, 9f, 10f, 10.24f, 10.67f };

        internal enum RailGunState
        {
            Idle,
            Charging,
            Charged,
            Delayed
        }

        private RailGunState _state;

        /// <summary>
        /// Length of the current charge stage in seconds after modifiers; the stage completes when
        /// _currentChargeTime reaches it.
        /// </summary>
        private float _chargeDuration;

        /// <summary>
        /// Stage length before the long-reload modifier, kept so a modifier change rescales from
        /// the unmodified base instead of compounding.
        /// </summary>
        private float _originalLongChargeDuration;

        private float _currentChargeTime;

        /// <summary>
        /// Guns that finished charging in the current cycle; it also indexes _weapons for the gun
        /// charging next.
        /// </summary>
        private int _numWeaponsCharged;

        /// <summary>
        /// Fraction of the current stage done, reported by reloadProgress.
        /// </summary>
        private float _chargePortion;

        private float _delayedUntil;

        private float _initialAccuracyDecayTime;

        protected bool _isLocal;

        public IMachineControl machineInput { private get; set; }

        private readonly HashSet<WeaponAccuracyTracker> _accuracyTrackers = new HashSet<WeaponAccuracyTracker>();

        /// <summary>
        /// Every gun registered until removed completely, so accuracy trackers are hooked once and
        /// charging audio can still be stopped on guns that left _weapons.
        /// </summary>
        private readonly HashSet<InternalRailGun> _allWeapons = new HashSet<InternalRailGun>();

        /// <summary>
        /// Live guns only, kept sorted by level, highest first.
        /// </summary>
        private readonly List<InternalRailGun> _weapons = new List<InternalRailGun>();

        /// <summary>
        /// Guns assigned to the current cycle, fired from index 0; during Charging it holds guns
        /// queued to charge, not only finished ones.
        /// </summary>
        private readonly FasterList<InternalRailGun> _chargedWeapons = new FasterList<InternalRailGun>();

        private readonly LobbyGameStartPresenter _lobbyGameStartPresenter;

        private readonly RailStateRemotePlayerManager _remoteRailStateManager;

        protected readonly MachineSpawnDispatcher _machineSpawnDispatcher;

        protected readonly DestructionReporter _machineDestructionReporter;

        protected readonly PlayerTeamsContainer _playerTeamsContainer;

        protected readonly PlayerModifierContainer _modifierContainer;

        private readonly RailGunChargingAudio _railGunChargingAudio;

        /// <summary>
        /// Sum of the first _maxChargedWeapons entries of groupFirePeriod, recomputed whenever the
        /// weapon list changes.
        /// </summary>
        private float _totalChargeDuration = 1f;

        private int _maxChargedWeapons = 1;

        protected int _ownerId = -1;

        public float actualRefirePeriod
        {
            get
            {
                return _totalChargeDuration;
            }
        }

        public int numberWeapons
        {
            get
            {
                return _weapons.Count;
            }
        }

        public int numberWeaponsReady
        {
            get
            {
                // Takes the smaller count because firing shrinks _chargedWeapons without lowering
                // _numWeaponsCharged; Idle and Delayed report zero.
                if (_state == RailGunState.Charged || _state == RailGunState.Charging)
                {
                    return Mathf.Min(_numWeaponsCharged, _chargedWeapons.Count);
                }
                return 0;
            }
        }

        public float zoomFov
        {
            get
            {
                return 8f;
            }
        }

        public bool allowZoom
        {
            get
            {
                return true;
            }
        }

        public bool pressedFire { get; set; }

        public bool justFired { get; set; }

        public CharacterInputAxis ReloadInputKey
        {
            get
            {
                return CharacterInputAxis.RELOAD_RAIL;
            }
        }

        public float reloadProgress
        {
            get
            {
                // Charged and Delayed both count as full, so the bar only drops while a gun
                // charges or the cycle is idle.
                switch (_state)
                {
                    case RailGunState.Idle:
                        return 0f;
                    case RailGunState.Charging:
                        return _chargePortion;
                    default:
                        return 1f;
                }
            }
        }

        public event Action OnAllWeaponsDestroyed = delegate
        {
        };

        public event Action OnFirstWeaponAdded = delegate
        {
        };

        /// <summary>
        /// Pulls collaborators from the MonoBehaviour and subscribes to respawns; fireDelay starts
        /// at 0.95 s until LevelUp scales it.
        /// </summary>
        public RailGunWeaponManager(FireTimingMonoBehaviour fireTimingMonoBehaviour)
        {
            justFired = false;
            pressedFire = false;
            fireDelay = _initialFireDelay;
            _railGunChargingAudio = fireTimingMonoBehaviour.railGunChargingAudio;
            _lobbyGameStartPresenter = fireTimingMonoBehaviour.lobbyGameStartPresenter;
            _remoteRailStateManager = fireTimingMonoBehaviour.remoteRailState;
            _playerTeamsContainer = fireTimingMonoBehaviour.playerTeamsContainer;
            _modifierContainer = fireTimingMonoBehaviour.modifierContainer;
            _machineSpawnDispatcher = fireTimingMonoBehaviour.machineSpawnDispatcher;
            _machineDestructionReporter = fireTimingMonoBehaviour.machineDestructionReporter;
            _state = RailGunState.Idle;
            _machineSpawnDispatcher.onRespawnedIn += HandleOnRespawnedIn;
        }

        private void HandleOnRespawnedIn(SpawnInParamaters p)
        {
            // Only a respawn of the owning player marks the next charge as a first reload, which
            // StartCharging shortens.
            if (_ownerId == p.playerId)
            {
                _isFirstReload = true;
            }
        }

        private readonly float _initialFireDelay = 0.95f;

        private float fireDelay;

        /// <summary>
        /// Register applies the stored decay multiplier to trackers added later, so LevelUp and
        /// registration may happen in either order.
        /// </summary>
        public void LevelUp(OverclockerLevelData levelData)
        {
            fireDelay = _initialFireDelay * levelData.railFireDelay;
            _ocInaccuracyDecayMultiplier = levelData.railgunAccuracyDecayTime;
            foreach (WeaponAccuracyTracker accuracyTracker in _accuracyTrackers)
            {
                accuracyTracker.accuracyTracker.inaccuracyDecayTimeOcModifier = _ocInaccuracyDecayMultiplier;
            }
        }

        /// <summary>
        /// Sets _isLocal, which Reload requires, registers with the remote state manager and
        /// subscribes OnModifierValueChanged for three modifier ids.
        /// </summary>
        public void SetOwner(int playerId, int machineId)
        {
            _ownerId = playerId;
            _isLocal = _playerTeamsContainer.IsMe(_ownerId, TargetType.Player);
            _remoteRailStateManager.RegisterFireTimingManager(this, _ownerId);
            _modifierContainer.AddListener(playerId, 113001, OnModifierValueChanged, false);
            _modifierContainer.AddListener(playerId, 113002, OnModifierValueChanged, false);
            _modifierContainer.AddListener(playerId, 113003, OnModifierValueChanged, false);
        }

        /// <summary>
        /// Values are floored at 0.01 so a duration never reaches zero before the division that
        /// rescales progress. A change during a matching charge keeps the fraction done: 5 s into a
        /// 10 s long stage with the modifier moving to 0.5 gives scaledCharge 0.5, _chargeDuration
        /// 5 and _currentChargeTime 2.5.
        /// </summary>
        private void OnModifierValueChanged(int modifierId, float value)
        {
            switch (modifierId)
            {
                case 113001:
                    _longReloadModifier = Mathf.Max(0.01f, value);
                    if (!_isShortReload && _state == RailGunState.Charging)
                    {
                        float scaledCharge = _currentChargeTime / _chargeDuration;
                        _chargeDuration = _originalLongChargeDuration*_longReloadModifier;
                        _currentChargeTime = _chargeDuration*scaledCharge;
                    }
                    break;

                case 113002:
                    _shortReloadModifier = Mathf.Max(0.01f, value);
                    if (_isShortReload && _state == RailGunState.Charging)
                    {
                        // Any exception while rescaling the short stage is logged rather than
                        // thrown, leaving the values assigned before it in place.
                        try {
                            {
                                float scaledCharge = _currentChargeTime/_chargeDuration;
                                _chargeDuration = groupFirePeriod[_numWeaponsCharged]*_shortReloadModifier;
                                _currentChargeTime = _chargeDuration*scaledCharge;
                            }
                        }
                        catch (Exception e) {
                            Utility.Console.LogError(e);
                        }
                    }
                    break;

                case 113003:
                    // Only read when StartDelay next computes a delay, so it never alters a delay
                    // already running.
                    _betweenShotsReloadModifier = Mathf.Max(0.01f, value);
                    break;
            }
        }

        /// <summary>
        /// Highest-level live gun because of the sort order; null when none.
        /// </summary>
        public InternalRailGun GetFirstGun()
        {
            if (_weapons.Count > 0)
            {
                return _weapons[0];
            }
            return null;
        }

        /// <summary>
        /// Counts guns whose own state is Charged. With none, returns the full cycle; otherwise the
        /// reload entry for the missing guns plus the short stages after the first. Three guns with
        /// one charged: uncharged 2, reloadDuration[1] 8.05 plus groupFirePeriod[1] 0.3 gives 8.35.
        /// </summary>
        public float GetReloadTime()
        {
            int chargedWeaponCount = 0;
            for (int i = 0; i < _weapons.Count; i += 1)
            {
                if (_weapons[i].railGunState == RailGunState.Charged)
                {
                    chargedWeaponCount += 1;
                }
            }
            if (chargedWeaponCount == 0)
            {
                return _totalChargeDuration;
            }
            int uncharged = _maxChargedWeapons - chargedWeaponCount;
            float time = reloadDuration[Mathf.Max(0, uncharged - 1)];
            for (int j = 1; j < uncharged; j += 1)
            {
                time += groupFirePeriod[j];
            }
            return time;
        }

        public void RegisterWeapon(InternalBaseWeapon weapon)
        {
            InternalRailGun gun = weapon as InternalRailGun;
            Register(gun);
        }

        /// <summary>
        /// A gun seen before is not re-added to _allWeapons, so its tracker is hooked once.
        /// OnFirstWeaponAdded fires when the live list was empty, including after all guns were
        /// lost. A gun joining mid-charge is queued at once, then the list is re-sorted.
        /// </summary>
        private void Register(InternalRailGun rail)
        {
            if (!_allWeapons.Contains(rail))
            {
                _allWeapons.Add(rail);
                WeaponAccuracyTracker accuracyTracker = rail.gameObject.GetComponent<WeaponAccuracyTracker>();
                if (accuracyTracker != null)
                {
                    _accuracyTrackers.Add(accuracyTracker);
                    accuracyTracker.accuracyTracker.inaccuracyDecayTimeOcModifier = _ocInaccuracyDecayMultiplier;
                }
            }
            if (_weapons.Count == 0)
            {
                CustomClasses.Utils.TryCatchUtil.Invoke(OnFirstWeaponAdded);
            }
            rail.SetReady();
            _weapons.Add(rail);
            if (_state == RailGunState.Charging)
            {
                TryAddChargedWeapon(rail);
            }
            UpdateWeaponList();
        }

        /// <summary>
        /// Other weapon types are ignored; unregisterCompletely also drops the gun from _allWeapons
        /// so a later Register treats it as new.
        /// </summary>
        public void UnregisterWeapon(InternalBaseWeapon weapon, bool unregisterCompletely)
        {
            if (!(weapon is InternalRailGun))
            {
                return;
            }
            Unregister(weapon as InternalRailGun, unregisterCompletely);
        }

        private void Unregister(InternalRailGun railGun, bool unregisterCompletely)
        {
            _weapons.Remove(railGun);
            bool inChargedWeapons = _chargedWeapons.Contains(railGun);
            _chargedWeapons.Remove(railGun);
            // If a queued gun is lost while Charged and more live guns exist than queued ones, the
            // first live gun neither queued nor itself Charged is added, and SetCharged gives it
            // the charged effect.
            if ((numberWeapons > _chargedWeapons.Count && _state == RailGunState.Charged) && inChargedWeapons)
            {
                foreach (InternalRailGun nextCharged in _weapons)
                {
                    if (!_chargedWeapons.Contains(nextCharged) && nextCharged.railGunState != RailGunState.Charged)
                    {
                        _chargedWeapons.Add(nextCharged);
                        SetCharged();
                        break;
                    }
                }
            }
            UpdateWeaponList();
            if (unregisterCompletely)
            {
                _allWeapons.Remove(railGun);
            }
            // With no live guns left, charging audio stops on every gun still held in _allWeapons.
            if (numberWeapons <= 0)
            {
                CustomClasses.Utils.TryCatchUtil.Invoke(OnAllWeaponsDestroyed);
                foreach (InternalRailGun weapon in _allWeapons)
                {
                    _railGunChargingAudio.StopAll(weapon.transform.gameObject, _isLocal);
                }
            }
        }

        private void UpdateWeaponList()
        {
            // Sorting puts the highest level first for charge order and GetFirstGun; List.Sort is
            // not stable, so guns of equal level may swap between calls.
            _weapons.RemoveAll((InternalRailGun w) => w == null);
            _weapons.Sort(SortByLevel);
            if (numberWeapons <= 0)
            {
                _state = RailGunState.Idle;
                _currentChargeTime = 0f;
                for (int i = 0; i < _weapons.Count; i += 1)
                {
                    _railGunChargingAudio.StopCharging(_weapons[i].transform.gameObject, _isLocal);
                    _railGunChargingAudio.StopCharged(_weapons[i].transform.gameObject);
                }
            }
            // Charged with an empty queue has nothing to fire, so it falls back to Idle and a new
            // cycle starts on a later tick.
            if (_state == RailGunState.Charged && _chargedWeapons.Count <= 0)
            {
                _state = RailGunState.Idle;
            }
            _maxChargedWeapons = Mathf.Min(numberWeapons, MAX_WEAPON_COUNT);
            // A charge that already covers every live gun, e.g. after guns were lost, finishes at
            // once.
            if (_state == RailGunState.Charging && numberWeapons <= _numWeaponsCharged)
            {
                _numWeaponsCharged = numberWeapons;
                SetCharged();
            }
            AdjustTimingPeriodForWeaponCount();
        }

        /// <summary>
        /// For three guns the total is 10.67 + 0.3 + 0.3 = 11.27 s; with no guns it is 0.
        /// </summary>
        private void AdjustTimingPeriodForWeaponCount()
        {
            int weaponsCalculatedFor = Mathf.Min(_maxChargedWeapons, MAX_WEAPON_COUNT);
            _totalChargeDuration = 0f;
            for (int count = 0; count < weaponsCalculatedFor; count += 1)
            {
                _totalChargeDuration += groupFirePeriod[count];
            }
        }

        protected const int MAX_WEAPON_COUNT = 6;

        /// <summary>
        /// Finds the input component lazily, then waits until at least one gun reports started.
        /// Remove(null) drops at most one null entry per tick. justFired is cleared each tick so it
        /// is true only in the tick that queued a shot.
        /// </summary>
        public virtual void Tick(GameObject gameObject)
        {
            bool started;
            if (machineInput == null)
            {
                FindMachineInput(gameObject);            
            }
            if (machineInput == null)
            {
                return;
            }
            _weapons.Remove(null);
            if (numberWeapons <= 0)
            {
                return;
            }
            started = false;
            for (int i = 0; i < numberWeapons; i++)
            {
                if (_weapons[i].started)
                {
                    started = true;
                    break;
                }
            }
            if (!started)
            {
                return;
            }
            justFired = false;
            switch (_state)
            {
                case RailGunState.Idle:
                    _isShortReload = false;
                    UpdateIdle();
                    return;
                case RailGunState.Charging:
                    UpdateFirstChargedGun();
                    UpdateCharging();
                    return;
                case RailGunState.Charged:
                    _isShortReload = false;
                    UpdateFirstChargedGun();
                    UpdateCharged();
                    return;
                case RailGunState.Delayed:
                    _isShortReload = false;
                    UpdateFirstChargedGun();
                    UpdateDelayed();
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Clears the flag on every live gun, then sets it only on the head of the queue and only
        /// if that gun is itself Charged.
        /// </summary>
        private void UpdateFirstChargedGun()
        {
            int totalGunCount = _weapons.Count;
            if (totalGunCount > 0)
            {
                for (int i = 0; i < _weapons.Count; i++)
                {
                    InternalRailGun gun = _weapons[i];
                    gun.isFirstChargedWeapon = false;
                }
            }
            if (_chargedWeapons.Count > 0)
            {
                InternalRailGun firstGun = _chargedWeapons[0];
                firstGun.isFirstChargedWeapon = (firstGun.railGunState == RailGunState.Charged);
            }
        }

        public void FixedTick(GameObject gameObject)
        {
        }

        protected bool _isFirstReload;

        protected bool _isShortReload;

        private void UpdateIdle()
        {
            // Charging waits until the lobby start presenter has been closed.
            if (!_lobbyGameStartPresenter.hasBeenClosed)
            {
                return;
            }
            StartCharging();
        }

        /// <summary>
        /// Begins a full cycle at stage 0. On a first reload the 10.67 s stage is cut to 40% with a
        /// 3 s floor: 10.67 × 0.4 = 4.268, above the floor, then the long-reload modifier applies.
        /// Queuing reads _weapons up to _maxChargedWeapons, which UpdateWeaponList caps at the list
        /// size.
        /// </summary>
        private void StartCharging()
        {
            _state = RailGunState.Charging;
            _numWeaponsCharged = 0;
            pressedFire = false;
            int chargeIndex = 0;
            _chargeDuration = groupFirePeriod[chargeIndex];
            if (_isFirstReload && _chargeDuration > 3f)
            {
                _isShortReload = false;
                _chargeDuration *= 0.4f;
                _chargeDuration = Mathf.Max(3f, _chargeDuration);
            }
            _originalLongChargeDuration = _chargeDuration;
            _chargeDuration *= _longReloadModifier;
            _chargedWeapons.Clear();
            for (int l = 0; l < _maxChargedWeapons; l++)
            {
                TryAddChargedWeapon(_weapons[l]);
            }
            _railGunChargingAudio.StartCharging(_weapons[0].transform.gameObject, _isLocal, _isFirstReload);
            _weapons[0].StartChargingEffect();
        }

        /// <summary>
        /// Allowed only for the local owner, only from Charged or Delayed, and only while fewer
        /// guns are queued than the maximum. With three guns and one left, _numWeaponsCharged is 1
        /// and chargeIndex 1, so the stage lasts 8.05 s times the long-reload modifier. The queue
        /// is rebuilt from the top of _weapons and remote clients are told.
        /// </summary>
        public void Reload()
        {
            if (!_isLocal)
            {
                return;
            }
            if (_state != RailGunState.Charged && _state != RailGunState.Delayed)
            {
                return;
            }
            if (_chargedWeapons.Count >= _maxChargedWeapons)
            {
                return;
            }
            _state = RailGunState.Charging;
            _numWeaponsCharged = _chargedWeapons.Count;
            pressedFire = false;
            _isFirstReload = false;
            int chargeIndex = _maxChargedWeapons - _numWeaponsCharged - 1;
            _isShortReload = false;
            _chargeDuration = reloadDuration[chargeIndex];
            _originalLongChargeDuration = _chargeDuration;
            _chargeDuration *= _longReloadModifier;
            _chargedWeapons.Clear();
            for (int l = 0; l < _maxChargedWeapons; l++)
            {
                TryAddChargedWeapon(_weapons[l]);
            }
            _railGunChargingAudio.StartCharging(_weapons[0].transform.gameObject, _isLocal, _isFirstReload);
            _weapons[0].StartChargingEffect();
            _remoteRailStateManager.Reloading(_ownerId);
        }

        /// <summary>
        /// Accumulates unscaled frame time clamped to 0–2 s and then to TimeC.deltaTime, so one
        /// frame never advances the charge by more than that; nothing happens while network time is
        /// stopped.
        /// </summary>
        private void UpdateCharging()
        {
            if (!NetworkTime.IsRunning)
            {
                return;
            }
            float deltaTime = Time.unscaledDeltaTime;
            deltaTime = Mathf.Clamp(deltaTime, 0f, 2f);
            if (deltaTime > TimeC.deltaTime)
            {
                deltaTime = TimeC.deltaTime;
            }
            _currentChargeTime += deltaTime;
            // On completion the gun at index _numWeaponsCharged gets its charged effect and sound
            // and the counter advances. Either every queued gun is done and the cycle becomes
            // Charged, or the next gun starts a short stage of groupFirePeriod[n] times the short
            // modifier: 0.3 s unmodified, 0.285 s on a first reload.
            if (_currentChargeTime >= _chargeDuration && _numWeaponsCharged < numberWeapons)
            {
                InternalRailGun chargedWeapon = _weapons[_numWeaponsCharged];
                chargedWeapon.StopStatusEffect(true);
                chargedWeapon.StartChargedEffect();
                _railGunChargingAudio.ChargeCompleteSound(chargedWeapon.transform.gameObject, _isLocal);
                _railGunChargingAudio.StopCharging(chargedWeapon.transform.gameObject, _isLocal);
                _numWeaponsCharged++;
                _currentChargeTime = 0f;
                _chargePortion = 0f;
                if (_numWeaponsCharged >= _maxChargedWeapons)
                {
                    SetCharged();
                    InternalRailGun firstGun = GetFirstGun();
                    _railGunChargingAudio.AllWeaponsCharged(firstGun.transform.gameObject, _isLocal);
                }
                else
                {
                    _chargeDuration = groupFirePeriod[_numWeaponsCharged]*_shortReloadModifier;
                    _isShortReload = true;
                    if (_isFirstReload)
                    {
                        _chargeDuration *= 0.95f;

                    }
                    _weapons[_numWeaponsCharged].StartChargingEffect();
                    _railGunChargingAudio.StartCharging(_weapons[_numWeaponsCharged].transform.gameObject, _isLocal, _isFirstReload);
                }
            }
            // Progress is per stage, while the charging audio receives the stage's elapsed time
            // over the whole cycle length; the gun index is clamped to the last live gun.
            _chargePortion = _currentChargeTime / _chargeDuration;
            int chargingWeaponIndex = Mathf.Min(_numWeaponsCharged, numberWeapons - 1);
            if (chargingWeaponIndex >= 0)
                _railGunChargingAudio.UpdateChargingAudio(_currentChargeTime / _totalChargeDuration, _weapons[chargingWeaponIndex].transform.gameObject);
        }

        /// <summary>
        /// Keeps the queue within MAX_WEAPON_COUNT; errors are logged rather than thrown.
        /// </summary>
        private void TryAddChargedWeapon(InternalRailGun weapon)
        {
            try {
                if (_chargedWeapons.Count >= MAX_WEAPON_COUNT) {
                    return;
                }
                _chargedWeapons.Add(weapon);
            }
            catch (Exception e) {
                Utility.Console.LogError(e);
            }
        }

        /// <summary>
        /// Resets the timer, gives any queued gun not yet Charged its charged effect and stops
        /// charging audio on all of them. Clearing _isFirstReload makes later charges use normal
        /// durations.
        /// </summary>
        private void SetCharged()
        {
            _currentChargeTime = 0f;
            _state = RailGunState.Charged;
            foreach (InternalRailGun weapon in _chargedWeapons)
            {
                if (weapon.railGunState != RailGunState.Charged)
                {
                    weapon.StopStatusEffect(true);
                    weapon.StartChargedEffect();
                }
                _railGunChargingAudio.StopCharging(weapon.transform.gameObject, _isLocal);
            }
            if (ModerationData.IsDevOrTestBuild || ModerationData.IsDev)
            {
                Utility.Console.Log(string.Format("Railguns charged. Charged weapon count: {0}", _chargedWeapons.Count));
            }
            _isFirstReload = false;
        }

        private void UpdateCharged()
        {
            // Firing waits until the head gun may fire.
            if (!CanFire(_chargedWeapons[0]))
            {
                return;
            }
            // One gun per press: releasing fire clears pressedFire, and a held button does nothing
            // more until then.
            if (!FirePressed())
            {
                pressedFire = false;
                return;
            }
            if (pressedFire)
            {
                return;
            }
            InternalRailGun weapon = _chargedWeapons[0];
            _chargedWeapons.RemoveAt(0);
            AllowFire(weapon);
            weapon.StopStatusEffect(true);
            pressedFire = true;
            // The head gun has left the queue; if none remain the cycle returns to Idle, otherwise
            // a delay starts.
            if (_chargedWeapons.Count <= 0)
            {
                ReturnToIdle();
            }
            else
            {
                StartDelay();
            }
        }

        /// <summary>
        /// Clearing the counters makes the next StartCharging begin from the first stage.
        /// </summary>
        private void ReturnToIdle()
        {
            _state = RailGunState.Idle;
            _numWeaponsCharged = 0;
            _chargePortion = 0f;
        }

        private bool FirePressed()
        {
            return machineInput.fire1 > 0f;
        }

        private void AllowFire(InternalRailGun checkWeapon)
        {
            checkWeapon.fireQueued = true;
            justFired = true;
        }

        /// <summary>
        /// Takes the first MonoBehaviour implementing IMachineControl; if none exists, machineInput
        /// stays null and Tick retries next frame.
        /// </summary>
        private void FindMachineInput(GameObject gameObject)
        {
            MonoBehaviour[] monoBehaviours = gameObject.GetComponents<MonoBehaviour>();
            for (int i = 0; i < monoBehaviours.Length; i++)
            {
                MonoBehaviour monoBehaviour = monoBehaviours[i];
                if (monoBehaviour is IMachineControl)
                {
                    machineInput = monoBehaviour as IMachineControl;
                    return;
                }
            }
        }

        /// <summary>
        /// Orders by weaponStats.Level, highest first.
        /// </summary>
        private int SortByLevel(InternalRailGun a, InternalRailGun b)
        {
            int aLevel = a.weaponStats.Level;
            int bLevel = b.weaponStats.Level;
            if (aLevel > bLevel)
            {
                return -1;
            }
            if (bLevel > aLevel)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Requires the gun's fire status and running network time; subclasses can add conditions.
        /// </summary>
        public virtual bool CanFire(InternalBaseWeapon weapon)
        {
            return weapon.FireStatusEnabled && NetworkTime.IsRunning;
        }

        protected float _betweenShotsReloadModifier = 1f;

        /// <summary>
        /// Uses scaled Time.time, unlike charging. With the 0.95 s base, a level multiplier of 1
        /// and a between-shots modifier of 0.5, the next shot waits 0.475 s.
        /// </summary>
        private void StartDelay()
        {
            _state = RailGunState.Delayed;
            _delayedUntil = Time.time + fireDelay*_betweenShotsReloadModifier;
        }

        private void UpdateDelayed()
        {
            // pressedFire is reset while waiting, so a fire button held through the delay usually
            // fires the next gun as soon as Charged resumes.
            if (Time.time < _delayedUntil)
            {
                pressedFire = false;
                return;
            }
            _delayedUntil = 0f;
            if (_chargedWeapons.Count > 0)
            {
                SetCharged();
            }
            else
            {
                ReturnToIdle();
            }
        }

        protected float _longReloadModifier = 1f;
        protected float _shortReloadModifier = 1f;
        protected float _ocInaccuracyDecayMultiplier = 1f;
    }
}
