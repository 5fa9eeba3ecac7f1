/*
 * Runs one ram-blade weapon mounted on a machine cube. It tracks how many blades are deployed,
 * opens them with an animation once the owner fires, and turns blade contacts with enemy machines,
 * bases or towers into damage commands, recoil on its own cube, impulses, particle effects and
 * lights. Start must run first: it caches the owner, the host cube and the prefab parts, then
 * registers with TeslaRamManager and the remote-fire event; Enable and Disable later re-register
 * and rebuild or strip the blades. _shots is the shared blade count: hits, remote activations and
 * damage checks lower it through RemoveBlade, while Enable and heals raise it through AddBlade.
 * PhysicsTick counts down the hit cooldown and starts the opening, and the collision handlers are
 * gated by that cooldown, a one-second hit lockout and alignment rectification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomClasses;
using CustomClasses.ReplaySystem;
using Fabric;
using Framework.ES;
using Framework.Tick;
using Rewired;
using Simulation;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;
using Utility;
using Console = Utility.Console;
using Random = UnityEngine.Random;

namespace Simulation
{
    internal sealed class InternalTeslaRam : IComponent, IAlignmentRectifierPausable, IPhysicallyTickable
    {
        /// <summary>
        /// Seconds used both for the delay before blades reappear after an opening and for the
        /// lockout between two damaging hits.
        /// </summary>
        private const float WAIT_TIME = 1f;
        /// <summary>
        /// Reach handed to the grid-aligned line check that looks for the struck cube.
        /// </summary>
        private const float RADIUS = 10.0f;
        private const float ELECTRONIVITY = 2f;

        private MachineRootContainer _machineRootContainer;
        private RigidbodyDataContainer _rigidbodyDataContainer;
        private NetworkMachineManager _machineManager;
        private CustomClasses.Simulation.MachinesContainer _machineContainer;
        private DrivingSeatsContainer _drivingSeatsContainer;
        private PlayerTeamsContainer _playerTeamsContainer;
        private ICubeDamagePropagator _damagePropagator;
        private ICommandFactory _commandFactory;
        private GameObjectPool _gameObjectPool;
        private GameStatsContainer _gameStats;
        private PlayerModifierContainer _modifiers;
        private PlayerWeaponryStatus _weaponryStatus;
        private RemoteClientWeaponFire _remoteClientFire;
        private TeslaRamManager _teslaManager;
        private GameStartDispatcher _gameStartPresenter;
        /// <summary>
        /// Grid cell of the ram's own cube, derived in Start from the parent's local position and
        /// sent with every fire command.
        /// </summary>
        private Byte3 _gridPos;
        private int _ownerId;
        private int _machineId;
        /// <summary>
        /// True only for the local player's ram; only then is a rigidbody added, colliders kept,
        /// camera shake found and rectification honoured.
        /// </summary>
        private bool _isMe;
        /// <summary>
        /// Picks the E variant of each impact prefab when the owner is not on the local team.
        /// </summary>
        private bool _isEnemy;
        private InstantiatedCube _cube;
        /// <summary>
        /// Set in Start to the ram's transform; for the local player it is pinned back to its
        /// starting local pose every physics tick.
        /// </summary>
        private Transform T;
        private Vector3 _initPosition;
        private Quaternion _initRotation;
        private float _forceMagnitude;
        /// <summary>
        /// Count of live blades, which is also the index of the next blade AddBlade fills and of
        /// the one above the blade RemoveBlade empties, so blades are added and removed from the
        /// top.
        /// </summary>
        private int _shots;
        /// <summary>
        /// Always recomputed from _initialDamage in LevelUp, so repeated level-ups replace rather
        /// than compound each other.
        /// </summary>
        private int _currentDamage;
        private int _initialDamage;
        private float _damagePassedThroughRatio;
        private float _damageConductedRatio;
        private float _protoniumDamageScale;
        /// <summary>
        /// Captured once in Start and written back by ResetBlade.
        /// </summary>
        private Quaternion[] _leftArmsOriginalRotations;
        private Quaternion[] _rightArmsOriginalRotations;
        private GameObject[] _leftArms;
        private GameObject[] _rightArms;
        private GameObject[] _blades;
        private Animation _animation;
        /// <summary>
        /// Two blade colliders per blade, at indices 2b and 2b+1 for blade b.
        /// </summary>
        private Collider[] _colliders;
        private Collider[] _leftArmColliders;
        private Collider[] _rightArmColliders;
        /// <summary>
        /// Health fractions read in order by GetRemainingBlades to decide how many blades the cube
        /// may carry.
        /// </summary>
        private float[] _healthPercents;
        private bool _initialized;
        /// <summary>
        /// Set by Enable and cleared by Disable; PhysicsTick and the enable sound act only while it
        /// is true.
        /// </summary>
        private bool _active;
        private CameraShake _cameraShake;
        private TeslaRamEffects _effects;
        private GridAllignedLineCheck.GridAlignedHitResult _gridAlignedHitResult;
        /// <summary>
        /// Not assigned in this class; an impact light is only spawned while it is below 150.
        /// </summary>
        internal float distanceFromCamera;
        /// <summary>
        /// True only while the local player's machine is being realigned; it freezes the cooldown,
        /// blocks collisions and delays the opening.
        /// </summary>
        private bool _rectifying;
        /// <summary>
        /// One-shot flag so the particle stripping in PhysicsTick runs a single time.
        /// </summary>
        private bool _enabledBladesForFirstTime;
        /// <summary>
        /// Only created for the local player; its presence is what makes PhysicsTick pin the
        /// transform.
        /// </summary>
        private Rigidbody _bladeRigidbody;
        /// <summary>
        /// Set by Enable and by AddBlade starting from zero; PhysicsTick consumes it once the owner
        /// is firing.
        /// </summary>
        private bool _openWhenReady;
        /// <summary>
        /// Set by ResetBlade so the next opening shows the blades again after WAIT_TIME.
        /// </summary>
        private bool _resetBladesAfterAnim;
        /// <summary>
        /// Environment impact effects keyed by the collided object, so Stay can move them and Exit
        /// can stop them.
        /// </summary>
        private Dictionary<GameObject, GameObject> _currentPlayingEffects = new Dictionary<GameObject, GameObject>();
        /// <summary>
        /// Cleared after each damaging hit and restored by WaitTimer.
        /// </summary>
        private bool _canHit = true;
        /// <summary>
        /// Reused for every line check instead of allocating per hit.
        /// </summary>
        private GridAllignedLineCheck.GridAlignedCheckDependency _gridAlignedCheckDependency = new GridAllignedLineCheck.GridAlignedCheckDependency();
        /// <summary>
        /// Layer given to live colliders; becomes LOCAL_PLAYER_COLLIDERS for the local player in
        /// Start.
        /// </summary>
        int _currentLayer = GameLayers.MCOLLIDERS;
        /// <summary>
        /// Starting at 1 means a new ram ignores collisions until a second of unrectified ticks has
        /// passed; AddBlade from zero sets it to 0.25.
        /// </summary>
        private float _cooldown = 1f;

        /// <summary>
        /// Called by the game start dispatcher and by PhysicsTick when the blades open; the sound
        /// inside plays only while active.
        /// </summary>
        private void PlayAnimation()
        {
            _animation.Play();

            PlaySoundOnEnable();
        }

        public InternalTeslaRam(NetworkMachineManager machineManager, CustomClasses.Simulation.MachinesContainer machineContainer, DrivingSeatsContainer drivingSeatsContainer,
            PlayerTeamsContainer playerTeamsContainer, RigidbodyDataContainer rigidbodyDataContainer, MachineRootContainer machineRootContainer,
            ICubeDamagePropagator damagePropagator, ICommandFactory commandFactory, GameObjectPool gameObjectPool, RemoteClientWeaponFire remoteClientFire,
            GameStatsContainer gameStatsContainer, PlayerModifierContainer modifierContainer, PlayerWeaponryStatus weaponryStatus, TeslaRamManager teslaManager, GameStartDispatcher gameStartDispatcher)
        {
            _machineManager = machineManager;
            _machineContainer = machineContainer;
            _drivingSeatsContainer = drivingSeatsContainer;
            _playerTeamsContainer = playerTeamsContainer;
            _rigidbodyDataContainer = rigidbodyDataContainer;
            _machineRootContainer = machineRootContainer;
            _damagePropagator = damagePropagator;
            _commandFactory = commandFactory;
            _gameObjectPool = gameObjectPool;
            _remoteClientFire = remoteClientFire;
            _gameStats = gameStatsContainer;
            _modifiers = modifierContainer;
            _weaponryStatus = weaponryStatus;
            _teslaManager = teslaManager;
            _gameStartPresenter = gameStartDispatcher;
        }

        /// <summary>
        /// Hides every blade and restores the arm poses captured in Start, leaving _shots, the
        /// arms' active state and the colliders as they are.
        /// </summary>
        private void ResetBlade()
        {
            for (int i = 0; i < _blades.Length; i++)
            {
                _blades[i].SetActive(false);
            }

            for (int i = 0; i < _leftArms.Length; i++)
            {
                _leftArms[i].transform.localRotation = _leftArmsOriginalRotations[i];
            }

            for (int i = 0; i < _rightArms.Length; i++)
            {
                _rightArms[i].transform.localRotation = _rightArmsOriginalRotations[i];
            }

            _resetBladesAfterAnim = true;
        }

        /// <summary>
        /// Shows only blades with an index below _shots as read after the wait, so blades lost
        /// during the delay stay hidden; nothing is shown if the ram's object is inactive by then.
        /// </summary>
        IEnumerator EnableBladesAfterDelay()
        {
            yield return WaitCache.GetWait(WAIT_TIME);

            if (T.gameObject.activeInHierarchy)
            {
                for (int i = 0; i < _blades.Length; i++)
                {
                    if (i < _shots)
                    {
                        _blades[i].SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// InitializeParameters must run before FixEffects, PreallocateEffects and the arm loops,
        /// because they read the prefabs and arrays it copies in.
        /// </summary>
        internal void Start(CubeTeslaRam teslaRam)
        {
            T = teslaRam.transform;
            _initPosition = T.localPosition;
            _initRotation = T.localRotation;

            GameObject machineBoard = GameUtility.GetMachineBoard(T);
            _ownerId = _machineRootContainer.GetPlayerFromRoot(TargetType.Player, machineBoard);
            _machineId = _machineRootContainer.GetMachineIdFromRoot(TargetType.Player, machineBoard);

            _isEnemy = !_playerTeamsContainer.IsOnMyTeam(TargetType.Player, _ownerId);

            _isMe = _playerTeamsContainer.IsMe(_ownerId, TargetType.Player);

            // Gravity off and every axis frozen, and PhysicsTick also resets the local pose each
            // tick, so the body can take part in collisions without drifting off the machine.
            if (_isMe)
            {
                _bladeRigidbody = teslaRam.gameObject.AddComponent<Rigidbody>();
                _bladeRigidbody.useGravity = false;
                _bladeRigidbody.isKinematic = false;
                _bladeRigidbody.constraints = RigidbodyConstraints.FreezeAll;
                _currentLayer = GameLayers.LOCAL_PLAYER_COLLIDERS;
            }


            // The host cube looked up here is later read for recoil damage and for the
            // health-based blade count.
            _gridPos = new Byte3(GridScaleUtility.WorldToGrid(T.parent.localPosition, MachineScale.PlayerData));
            _cube = MachineUtility.GetCubeAtGridPosition(_gridPos, _machineManager.GetMachineMap(TargetType.Player, _ownerId));

            InitializeParameters(teslaRam);

            FixEffects();

            PreallocateEffects();

            if (_isMe)
            {
                _cameraShake = Camera.main.GetComponent<CameraShake>();
            }

            _remoteClientFire.OnRemoteTeslaRamActivated += HandleOnRemoteTeslaRamActivated;
            _teslaManager.Register(_ownerId, this);

            // Starts at the full blade count without changing blade visibility; Enable later
            // rebuilds it from zero.
            _shots = _blades.Length;

            _initialized = true;

            //store arm rotations
            _leftArmsOriginalRotations = new Quaternion[_leftArms.Length];
            for (int i = 0; i < _leftArms.Length; i++)
            {
                _leftArmsOriginalRotations[i] = _leftArms[i].transform.localRotation;
            }

            _rightArmsOriginalRotations = new Quaternion[_rightArms.Length];
            for (int i = 0; i < _rightArms.Length; i++)
            {
                _rightArmsOriginalRotations[i] = _rightArms[i].transform.localRotation;
            }

            _gameStartPresenter.Register(PlayAnimation);

            //disable non-interacting object for enemies and other players
            if (!_isMe)
            {
                Collider[] cs = teslaRam.gameObject.GetComponentsInChildren<Collider>();
                foreach (Collider c in cs)
                {
                    UnityEngine.Object.Destroy(c);
                }
            }
        }

        /// <summary>
        /// Example: teslaDamage 1.5 with an initial damage of 100 gives 150, floored to an integer.
        /// </summary>
        public void LevelUp(OverclockerLevelData levelData)
        {
            _currentDamage = Mathf.FloorToInt(levelData.teslaDamage * _initialDamage);
        }

        /// <summary>
        /// Zeroing _shots and adding every blade reactivates all blades, arms and colliders, and
        /// because the first AddBlade starts from zero it also sets a 0.25 s cooldown; ResetBlade
        /// then hides the blades until the next opening animation plus WAIT_TIME.
        /// </summary>
        public void Enable()
        {
            _active = true;
            if (_initialized)
            {
                _remoteClientFire.OnRemoteTeslaRamActivated += HandleOnRemoteTeslaRamActivated;
                _teslaManager.Register(_ownerId, this);

                _shots = 0;
                AddBlades(_blades.Length);
                ResetBlade();
                _openWhenReady = true;
            }
        }

        public void OnDestroy()
        {
            _gameStartPresenter.Unregister(PlayAnimation);
        }

        /// <summary>
        /// Every ram receives every remote activation, so the reference check keeps only events for
        /// this instance.
        /// </summary>
        void HandleOnRemoteTeslaRamActivated(InternalTeslaRam teslaRam, Vector3 hitPosition, TargetType targetType)
        {
            if (teslaRam != this)
            {
                return;
            }

            bool shouldApplyCameraShake = false;
            GameState currentState = WorldSwitching.GetGameState();
            // Runs for copies owned by other players and for every copy during replay; the owner's
            // live copy already played effects and dropped a blade in OnHit and DealDamage.
            if (!_playerTeamsContainer.IsMe(_ownerId, TargetType.Player) || currentState == GameState.SimulationReplay)
            {
                // Exceptions are logged here so they do not escape into the code raising the
                // event.
                try
                {
                    PerformExplosionEffects(hitPosition, Quaternion.identity, targetType);
                    RemoveBlade();
                }
                catch (Exception e)
                {
                    Console.LogError(e);
                }
                
                if (shouldApplyCameraShake && currentState == GameState.SimulationReplay)
                {
                    ApplyCameraShake();
                }
            }
        }

        /// <summary>
        /// Drops all live blades, hiding them and parking their colliders, and returns any
        /// environment effects still playing to the pool.
        /// </summary>
        public void Disable()
        {
            _active = false;
            if (_initialized)
            {
                _remoteClientFire.OnRemoteTeslaRamActivated -= HandleOnRemoteTeslaRamActivated;
                _teslaManager.UnRegister(_ownerId, this);

                RemoveBlades(_shots);
                StopActiveEffects();
            }
        }

        /// <summary>
        /// The dictionary is cleared after the loop, since it cannot change while being enumerated.
        /// </summary>
        void StopActiveEffects()
        {
            foreach (GameObject effect in _currentPlayingEffects.Values)
            {
                StopEffect(effect);
            }
            _currentPlayingEffects.Clear();
        }

        public void PhysicsTick(float deltaSec)
        {
            // The cooldown keeps counting down even while the ram is inactive, but pauses during
            // rectification.
            if (!_rectifying && _cooldown > 0.0f)
            {
                _cooldown -= deltaSec;
            }

            if (!_active)
            {
                return;
            }

            try
            {
                // Runs once, when blade 0 is first seen active: its child particle systems are
                // destroyed unless this is the local player's ram above quality level 1; only
                // blade 0 is examined.
                if (!_enabledBladesForFirstTime && _blades[0].activeSelf)
                {
                    if (_isMe && QualitySettingsUtility.qualityLevel > 1)
                    {
                        //maintain fx for self
                    }
                    else
                    {
                        ParticleSystem[] particleSystems = _blades[0].GetComponentsInChildren<ParticleSystem>(true);
                        for (int i = 0; i < particleSystems.Length; i++)
                        {
                            ParticleSystem ps = particleSystems[i];
                            UnityEngine.Object.Destroy(ps);
                        }
                    }

                    _enabledBladesForFirstTime = true;
                }
            }
            catch (Exception e)
            {
                Console.LogError(e);
            }

            // Only the local player's ram has the rigidbody, and resetting the pose here undoes
            // any movement physics applied to it.
            if (_bladeRigidbody != null)
            {
                T.localPosition = _initPosition;
                T.localRotation = _initRotation;
            }
            if (_openWhenReady)
            {
                // The opening waits until rectification is over and the owner's firing status is
                // set; the flag then clears so the animation plays once per arming.
                if (!_rectifying && _weaponryStatus.GetFiringStatus(_ownerId))
                {
                    PlayAnimation();

                    _openWhenReady = false;

                    if (_resetBladesAfterAnim)
                    {
                        TaskRunner.Instance.Run(EnableBladesAfterDelay());
                        _resetBladesAfterAnim = false;
                    }
                }
            }
        }
        /// <summary>
        /// The pass-through ratio is raised and the conducted ratio lowered by 0.05: for example
        /// 0.3 becomes 0.35 and 0.25 respectively.
        /// </summary>
        private void InitializeParameters(CubeTeslaRam teslaRam)
        {
            _forceMagnitude = teslaRam.forceMagnitude;
            _initialDamage = _currentDamage = teslaRam.damage;
            _damagePassedThroughRatio = teslaRam.DamageRatioPassedToChassis + 0.05f;
            _damageConductedRatio = teslaRam.DamageRatioConducted - 0.05f;
            _protoniumDamageScale = teslaRam.ProtoniumDamageScale;
            _effects = teslaRam.effects;
            _leftArms = teslaRam.renderers.leftArm;
            _rightArms = teslaRam.renderers.rightArm;
            _blades = teslaRam.renderers.blades;
            _colliders = teslaRam.colliders.blades;
            _leftArmColliders = teslaRam.colliders.leftArm;
            _rightArmColliders = teslaRam.colliders.rightArm;
            _healthPercents = teslaRam.healthPercents;
            _animation = teslaRam.animation;
        }

        /// <summary>
        /// In that battle mode both impact prefabs are swapped for asset-bundle versions; this runs
        /// before PreallocateEffects so the pool is filled with the swapped prefabs.
        /// </summary>
        private void FixEffects()
        {
            if (LobbyClientUnity.isHalloweenBattle)
            {
                _effects.impactEffectPrefab = AssetBundleContainer.LoadGameObject("Tesla_Blade_Explosion_GRN", "halloween_content");
                _effects.impactEffectPrefabE = AssetBundleContainer.LoadGameObject("Tesla_Blade_Explosion_ORNG", "halloween_content");
            }
        }

        /// <summary>
        /// One impact instance for a single-blade ram, two otherwise; the protonium impact is
        /// pooled only above quality level 1, and audio objects go to numbered pool 1, the same
        /// pool used by PlayImpactAudio and onAudioPrefabInit, with one more object than impacts.
        /// </summary>
        private void PreallocateEffects()
        {
            int poolSize = 1;
            if (_blades.Length > 1)
            {
                poolSize = 2;
            }

            if (QualitySettingsUtility.qualityLevel > 1)
            {
                _gameObjectPool.Preallocate(!_isEnemy ? _effects.protoniumImpact : _effects.protoniumImpactE, 1, AddRecycleOnInit);
            }

            _gameObjectPool.Preallocate(!_isEnemy ? _effects.impactEffectPrefab : _effects.impactEffectPrefabE, poolSize, AddRecycleOnInit);

            _gameObjectPool.Preallocate(InternalBaseWeapon.ImpactAudioObjectName, 1, poolSize + 1, this.onAudioPrefabInit);
        }

        /// <summary>
        /// Pooled impacts start inactive, return themselves to the pool and switch off after 4
        /// seconds.
        /// </summary>
        private void AddRecycleOnInit(GameObject go)
        {
            go.SetActive(false);
            AutoRecycleBehaviour recycleScript = go.AddComponent<AutoRecycleBehaviour>();
            recycleScript.SetPool(_gameObjectPool);
            DisableAfterTime disableScript = go.AddComponent<DisableAfterTime>();
            disableScript.life = 4f;
        }

        /// <summary>
        /// Audio objects live 3 seconds and return to numbered pool 1.
        /// </summary>
        private void onAudioPrefabInit(GameObject go)
        {
            go.SetActive(false);

            DisableAfterTime disScr = go.AddComponent<DisableAfterTime>();
            disScr.life = 3f;

            AutoRecycleBehaviour recScr = go.AddComponent<AutoRecycleBehaviour>();
            recScr.SetNumberedPool(_gameObjectPool, 1);
        }

        /// <summary>
        /// Uses only the first contact; the id for a team base is checked with IsMyTeam, every
        /// other target with IsOnMyTeam, and true means the target is not on the owner's team.
        /// </summary>
        private bool IsCollidingWithTarget(Collision c, TargetType type, out int hitPlayerId)
        {
            Collider other = c.contacts[0].otherCollider;
            GameObject playerHit = GameUtility.GetMachineBoard(other.transform);
            hitPlayerId = _machineRootContainer.GetPlayerFromRoot(type, playerHit);
            if (type == TargetType.TeamBase)
            {
                return !_playerTeamsContainer.IsMyTeam(hitPlayerId);
            }
            return !_playerTeamsContainer.IsOnMyTeam(type, hitPlayerId);
        }

        /// <summary>
        /// Steps along the grid from the hit point in the given direction, up to RADIUS, and
        /// returns the first cube found in the hit machine's map, or null when the line meets none.
        /// </summary>
        private InstantiatedCube GetCollidingCube(Transform playerHitT, Vector3 hitPoint, int hitPlayerId, Rigidbody targetRB, IMachineMap hitMachineMap, Vector3 direction, TargetType targetType)
        {
            _gridAlignedCheckDependency.Populate(hitPoint, targetRB, T.position, direction, RADIUS, hitMachineMap, targetType);
            if (GridAllignedLineCheck.GetCubeInGridStepLine(_gridAlignedCheckDependency, ref _gridAlignedHitResult))
            {
                return MachineUtility.GetCubeAtGridPosition(_gridAlignedHitResult.hitGridPos, hitMachineMap);
            }
            return null;
        }

        /// <summary>
        /// Nothing happens unless the line check finds a cube: no damage, effects, force or light.
        /// </summary>
        private void OnHit(int hitPlayerId, Transform hitTransform, Vector3 hitPoint, Transform hitPlayerSeat, TargetType targetType)
        {
            IMachineMap hitMachineMap = _machineManager.GetMachineMap(targetType, hitPlayerId);
            Rigidbody targetRB = GameUtility.GetMachineRigidbody(hitPlayerSeat);
            // Points from the contact toward the target's driving seat, so the line check searches
            // into the target machine.
            Vector3 direction = (hitPlayerSeat.position - hitPoint).normalized;
            InstantiatedCube collidingCube = GetCollidingCube(hitTransform, hitPoint, hitPlayerId, targetRB, hitMachineMap, direction, targetType);
            
            if (collidingCube != null)
            {
                Vector3 ramHitPos = GridScaleUtility.GetCubeWorldPosition(collidingCube.gridPos, targetRB, targetType);

                // Shielded cubes play an extra hit sound with a random pitch between 0.64 and
                // 0.68.
                if (collidingCube.shields > 0)
                {
                    GameObject cubeHit = hitMachineMap.GetCubeAt(collidingCube.gridPos);
                    if (cubeHit != null)
                    {
                        Fabric.EventManager.Instance.PostEvent("KUB_kube_elecplate_player_hit", EventAction.PlaySound, null, cubeHit);
                        Fabric.EventManager.Instance.PostEvent("KUB_kube_elecplate_player_hit", EventAction.SetPitch, Random.Range(0.64f, 0.68f), cubeHit);
                    }
                }

                ApplyCameraShake();

                DealDamage(hitPlayerId, collidingCube, hitPoint, hitMachineMap, targetRB, targetType);

                // The explosion sits 80% of the way from the ram to the struck cube's centre: a
                // ram at 0 and a cube at 10 give 8.
                PerformExplosionEffects(Vector3.Lerp(T.position, ramHitPos, 0.8f), Quaternion.identity, targetType);

                ApplyForces(hitTransform, hitPoint);

                // An impact light needs the lighting option on, a quality check to pass and the
                // ram within 150 of the camera.
                if (Config.Current.Graphics.Lighting.TeslaImpactLights && Config.Current.Graphics.Lighting.ValidateQualityForWeaponImp() && this.distanceFromCamera < 150)
                {
                    BlinkingLights.StartLight(T.position + T.forward * .12f, this.UpdateImpactLight, this.InitImpactLight);
                }
            }
        }

        private void InitImpactLight(Light light)
        {
            // Team colour first, then pulled 40% toward white.
            TeamColourUtility.ColourLight(_playerTeamsContainer.IsOnEnemyTeam(TargetType.Player, _ownerId), light, _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId));

            light.color = Color.Lerp(light.color, Color.white, 0.4f);
        }

        /// <summary>
        /// Fades over half a second: at lifeTime 0.25, t is 0.5, giving intensity 25 and range 10;
        /// once lifeTime passes 0.5, t turns negative and the light is switched off.
        /// </summary>
        private void UpdateImpactLight(Light light, float lifeTime, float deltaSec)
        {
            float t = 1 - (lifeTime / 0.50f);
            light.intensity = 50f * t;
            light.range = 20f * t;

            if (t < 0)
            {
                light.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Impulse points from the ram to the contact point, scaled by the cube's force magnitude.
        /// </summary>
        private Vector3 ComputeForce(Vector3 hitPoint)
        {
            Vector3 direction = (hitPoint - T.position).normalized;

            return direction * _forceMagnitude;
        }

        private void ApplyForces(Transform playerHitT, Vector3 hitPoint)
        {
            Rigidbody targetBody = GameUtility.GetMachineRigidbody(playerHitT);
            if (targetBody != null)
            {
                // Kinematic bodies are skipped because they ignore forces.
                if (!targetBody.isKinematic)
                {
                    targetBody.AddForceAtPosition(ComputeForce(hitPoint), hitPoint, ForceMode.Impulse);
                }
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a fusion tower always gets the secondary
        /// protonium effect, while a team base gets it only above quality level 1. The secondary
        /// effect plays before the main one, then the impact sound.
        /// </summary>
        private void PerformExplosionEffects(Vector3 hitPosition, Quaternion rotation, TargetType targetType)
        {
            GameObject secondaryEffect = null;
            GameObject mainEffect;
            if (_isEnemy)
            {
                if (QualitySettingsUtility.qualityLevel > 1 && targetType == TargetType.TeamBase || targetType == TargetType.FusionTower)
                {
                    secondaryEffect = _effects.protoniumImpactE;
                }
                mainEffect = _effects.impactEffectPrefabE;
            }
            else
            {
                if (QualitySettingsUtility.qualityLevel > 1 && targetType == TargetType.TeamBase || targetType == TargetType.FusionTower)
                {
                    secondaryEffect = _effects.protoniumImpact;
                }
                mainEffect = _effects.impactEffectPrefab;
            }

            if (secondaryEffect != null)
            {
                PlayImpactEffect(hitPosition, rotation, secondaryEffect);
            }

            if (mainEffect != null)
            {
                PlayImpactEffect(hitPosition, rotation, mainEffect);
            }

            PlayImpactAudio(hitPosition);
        }

        /// <summary>
        /// Pool instances are created through AddRecycleOnInit, so each effect returns to the pool
        /// after its 4 second life.
        /// </summary>
        private void PlayImpactEffect(Vector3 hitPosition, Quaternion rotation, GameObject prefab)
        {
            GameObject explosionEffect = _gameObjectPool.Use(prefab, null, AddRecycleOnInit);
            explosionEffect.SetActive(true);
            explosionEffect.transform.position = hitPosition;
            explosionEffect.transform.rotation = rotation;
            explosionEffect.particleSystem.Play(true);
        }

        private void PlayImpactAudio(Vector3 hitPosition)
        {
            GameObject go = _gameObjectPool.Use(InternalBaseWeapon.ImpactAudioObjectName, 1, null, this.onAudioPrefabInit);
            go.SetActive(true);
            go.transform.position = hitPosition;

            Fabric.EventManager.Instance.PostEvent(_effects.AudioOnImpact, EventAction.PlaySound, null, go);
        }

        /// <summary>
        /// An empty ram only logs a warning. Otherwise the top blade, its two arms and its
        /// colliders are switched off.
        /// </summary>
        private void RemoveBlade()
        {
            if (_shots <= 0)
            {
                Console.LogWarning(string.Format("Unable to remove tesla blade on {0}, shot count is currently at {1}", _ownerId, _shots));
                return;
            }

            _shots--;
            _blades[_shots].SetActive(false);
            _leftArms[_shots].SetActive(false);
            _rightArms[_shots].SetActive(false);
            EnableColliders(_shots, false);
        }

        /// <summary>
        /// Assumes _shots is below the blade count. Refilling from zero re-arms the opening and
        /// shortens the cooldown to 0.25 s.
        /// </summary>
        private void AddBlade()
        {
            if (_shots == 0)
            {
                _openWhenReady = true;
                _cooldown = 0.25f;
            }

            _blades[_shots].SetActive(true);
            _leftArms[_shots].SetActive(true);
            _rightArms[_shots].SetActive(true);
            EnableColliders(_shots, true);

            _shots++;
        }

        /// <summary>
        /// The names are inverted in meaning: "off" is the live layer when enabling and
        /// ignore-raycast when disabling, "on" the reverse. For the local player only the top
        /// blade's collider pair is live: removing blade 2 parks pair 4 and 5 and makes pair 2 and
        /// 3 live again, while adding blade 2 does the opposite.
        /// </summary>
        private void EnableColliders(int blade, bool enabled)
        {
            int off = !enabled ? GameLayers.IGNORE_RAYCAST : _currentLayer;
            int on = enabled ? GameLayers.IGNORE_RAYCAST : _currentLayer;

            if (_isMe)
            {
                _colliders[(blade * 2) + 1].gameObject.layer = off;
                _colliders[(blade * 2)].gameObject.layer = off;
                if (blade > 0)
                {
                    _colliders[(blade - 1) * 2].gameObject.layer = on;
                    _colliders[((blade - 1) * 2) + 1].gameObject.layer = on;
                }
            }

            // Arm colliders follow this blade's state for every owner.
            _leftArmColliders[blade].gameObject.layer = off;
            _rightArmColliders[blade].gameObject.layer = off;
        }

        /// <summary>
        /// Blocked during rectification and while the cooldown is above zero.
        /// </summary>
        internal void HandleCollisionEnter(Collision c)
        {
            if (_rectifying)
            {
                return;
            }

            if (_cooldown > 0.0f)
            {
                return;
            }

            int layer = c.contacts[0].otherCollider.gameObject.layer;

            //Hit the Enviroment
            if ((1 << layer & WeaponRaycastUtility.environmentLayer) != 0)
            {
                PlayCollisionEffect(c);
                return;
            }

            // Damage needs the lockout to have cleared, at least one blade left and the owner
            // firing.
            if (_canHit && _shots > 0 && _weaponryStatus.GetFiringStatus(_ownerId))
            {
                // During replay, damage is never recomputed here; hits are shown through the
                // remote activation event.
                if (WorldSwitching.GetGameState() == GameState.SimulationReplay )
                {
                    return;
                }
                
                Collider other = c.contacts[0].otherCollider;
                Vector3 hitPoint = c.contacts[0].point;

                // The layer is used directly as an index into the target-type table.
                TargetType type = LayerToTargetType.Types[layer];

                if (LayerToTargetType.IsTargetDestructible(type))
                {
                    OnCollidedWithDestructible(c, other, hitPoint, type);
                }
            }
        }

        private Vector3 OnCollidedWithDestructible(Collision c, Collider other, Vector3 hitPoint, TargetType type)
        {
            int hitPlayerId;
            if (IsCollidingWithTarget(c, type, out hitPlayerId))
            {
                Transform hitPlayerSeat = _drivingSeatsContainer.GetDrivingSeat(type, hitPlayerId, _machineContainer.GetActiveMachineId(type, hitPlayerId));
                OnHit(hitPlayerId, other.transform, hitPoint, hitPlayerSeat, type);
                // The one-second lockout starts once an enemy is touched, even if OnHit found no
                // cube.
                _canHit = false;
                TaskRunner.Instance.Run(WaitTimer());
            }
            else
            {
                // Friendly machines only get the spark effect.
                PlayCollisionEffect(c);
            }

            return hitPoint;
        }

        private void PlayCollisionEffect(Collision c)
        {
            // Effects are skipped at quality level 1 or below, so Stay and Exit then find nothing
            // to move or stop.
            if (QualitySettingsUtility.qualityLevel > 1)
            {
                GameObject effects = _gameObjectPool.Use(_effects.environmentImpactPrefab);
                effects.SetActive(true);
                // Lifted 0.1 along the contact normal so the particles sit just off the surface.
                effects.transform.position = c.contacts[0].point + (c.contacts[0].normal * 0.1f);
                effects.particleSystem.Play(true);
                // Stored per collided object, so Stay can follow it and Exit can stop it.
                _currentPlayingEffects[c.gameObject] = effects;
            }
        }

        void StopEffect(GameObject effect)
        {
            effect.particleSystem.Stop(true);
            _gameObjectPool.Recycle(effect);
        }

        public void HandleCollisionStay(Collision c)
        {
            GameObject effect;
            if (_currentPlayingEffects.TryGetValue(c.gameObject, out effect))
            {
                // Follows the contact point without the normal offset used at spawn.
                effect.transform.position = c.contacts[0].point;
            }
        }

        internal void HandleCollisionExit(Collision c)
        {
            GameObject effect;
            if (_currentPlayingEffects.TryGetValue(c.gameObject, out effect))
            {
                StopEffect(effect);
                _currentPlayingEffects.Remove(c.gameObject);
            }
        }

        /// <summary>
        /// Counts frame time from TimeC until WAIT_TIME passes, then allows hits again.
        /// </summary>
        IEnumerator WaitTimer()
        {
            float timer = 0f;
            while (timer < WAIT_TIME)
            {
                timer += TimeC.deltaTime;
                yield return null;
            }
            _canHit = true;
        }

        private void DealDamage(int hitPlayerId, InstantiatedCube hitCube, Vector3 hitPoint, IMachineMap hitMachineMap, Rigidbody hitRb,
            TargetType targetType)
        {
            // Each damaging hit consumes one blade before any damage is computed.
            if (_shots <= 0)
            {
                return;
            }

            RemoveBlade();

            // Every target other than a player counts as a base for the damage multiplier.
            bool isBase = targetType != TargetType.Player;
            float damageMultiplier = _teslaManager.GetDamageMultiplier(isBase);
            
            float totalMod = damageMultiplier * _modifiers.GetModifierValue(_ownerId, (int)PlayerModifier.TeslaDamagePercent);
            // Example: _currentDamage 150, multiplier 1 and a TeslaDamagePercent modifier of 1.2
            // give 180, truncated toward zero.
            int totalBaseDamage = (int)(_currentDamage * totalMod);

            // Pass-through and conducted ratios scale with the same multiplier; protonium damage
            // scales with the target team's protonivity.
            DestructionGroup damageGroup = _damagePropagator.GetProposedDamage(hitPlayerId, hitCube,
                totalBaseDamage,
                _damagePassedThroughRatio * damageMultiplier,
                _damageConductedRatio * damageMultiplier,
                2.0f,
                _protoniumDamageScale * _gameStats.GetProtonivityForTeam(targetType, _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId)),
                hitMachineMap, hitRb, targetType);

            List<HitCubeInfo> hci = new List<HitCubeInfo>();
            _damagePropagator.GenerateDestructionGroupHitInfo(hitPlayerId, damageGroup, ref hci, hitMachineMap);

            Vector3 bladeForce = ComputeForce(hitPoint);

            // The ram's own cube takes 15% of its current health, rounded up: 500 health gives 75.
            int recoil = Mathf.CeilToInt(_cube.health * 0.15f);

            //don't damage self destkub if it will kill it
            if (_cube.health - _cube.pendingDamage <= recoil)
            {
                recoil = 0;
            }

            if (recoil > 0)
            {
                IMachineMap machineMap = _machineManager.GetMachineMap(TargetType.Player, _ownerId);
                List<HitCubeInfo> recoilCubeHitInfo = new List<HitCubeInfo>();
                // Recoil has zero pass-through and zero conduction, so only the host cube is
                // damaged, and it is sent as an ordinary weapon-fire command against the owner.
                DestructionGroup recoilGroup = _damagePropagator.GetProposedDamage(_ownerId, _cube, recoil, 0, 0, 2.0f,
                    _protoniumDamageScale,
                    machineMap, _rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, _ownerId), TargetType.Player);
                _damagePropagator.GenerateDestructionGroupHitInfo(_ownerId, recoilGroup, ref recoilCubeHitInfo, machineMap);

                WeaponFireDependency recoilDependency = new WeaponFireDependency(T.position, hitPoint, bladeForce, _ownerId, _machineId,
                    _gridPos, recoilCubeHitInfo, NetworkTime.FloatTime);
                WeaponFireClientCommand recoilWeaponFireCommand = _commandFactory.Build<WeaponFireClientCommand>();
                recoilWeaponFireCommand.Inject(recoilDependency);
                recoilWeaponFireCommand.Execute();
            }

            // Nothing is sent when propagation produced no hit cubes.
            if (hci.Count > 0)
            {
                WeaponFireDependency dependency = new WeaponFireDependency(T.position, hitPoint, bladeForce, _ownerId, _machineId, _gridPos,
                    hci, NetworkTime.FloatTime);
                // Environment, fusion shields and any type not listed send nothing; bases, players
                // and towers each use their own command.
                switch (targetType)
                {
                    case TargetType.Environment:
                    case TargetType.FusionShield:
                        break;
                    case TargetType.TeamBase:
                        FireWeaponAtBaseClientCommand fireWeaponAtBaseClientCommand = _commandFactory.Build<FireWeaponAtBaseClientCommand>();
                        fireWeaponAtBaseClientCommand.Inject(dependency);
                        fireWeaponAtBaseClientCommand.Execute();
                        break;
                    case TargetType.Player:
                        WeaponFireClientCommand weaponFireMessage = _commandFactory.Build<WeaponFireClientCommand>();
                        weaponFireMessage.Inject(dependency);
                        weaponFireMessage.Execute();
                        break;
                    case TargetType.FusionTower:
                        FireWeaponAtTowerClientCommand fireAtTower = _commandFactory.Build<FireWeaponAtTowerClientCommand>();
                        fireAtTower.Inject(dependency);
                        fireAtTower.Execute();
                        break;
                }
            }
        }

        /// <summary>
        /// Blades are stripped when health falls below a threshold; above the compatibility version
        /// shown, at most two are removed per call, otherwise all excess blades go at once.
        /// </summary>
        public void CheckHealthOnDamage()
        {
            var newBladeCount = GetRemainingBlades();
            if (newBladeCount < _shots)
            {
                if (ReplayStatic.CompatibilityGameVersion > 6312)
                {
                    RemoveBlades(Mathf.Min(_shots - newBladeCount, 2));
                }
                else
                {
                    RemoveBlades(_shots - newBladeCount);
                }
            }
        }

        /// <summary>
        /// Blades come back only when health is within 1 of full, and then up to the count
        /// GetRemainingBlades allows.
        /// </summary>
        public void CheckHealthOnHeal()
        {
            if (_cube.health >= _cube.totalHealth - 1)
            {
                var newBladeCount = GetRemainingBlades();
                if (newBladeCount > _shots)
                {
                    AddBlades(newBladeCount - _shots);
                }
            }
        }

        /// <summary>
        /// Returns the index of the first threshold above the health fraction. Example: thresholds
        /// 0.25, 0.5 and 0.75 with 60% health return 2, and full health returns 3. A total health
        /// of 0 gives infinity or NaN, so no comparison passes and the full count is returned.
        /// </summary>
        private int GetRemainingBlades()
        {
            float percentHealth = _cube.health / (float)_cube.totalHealth;

            for (var i = 0; i < _healthPercents.Length; i++)
            {
                if (percentHealth < _healthPercents[i])
                {
                    return i;
                }
            }

            return _healthPercents.Length;
        }

        private void RemoveBlades(int bladesToRemove)
        {
            for (var i = 0; i < bladesToRemove; i++)
            {
                RemoveBlade();
            }
        }

        private void AddBlades(int bladesToAdd)
        {
            for (var i = 0; i < bladesToAdd; i++)
            {
                AddBlade();
            }
        }

        private void ApplyCameraShake()
        {
            // Only the local player's ram finds a CameraShake in Start.
            if (_cameraShake != null)
            {
                // Accessibility multipliers are applied, then duration is capped at 2.5 and
                // magnitude at 6.
                float duration = Mathf.Clamp(_effects.CameraShakeDuration * Config.Current.Accessibility.TeslaShakeDurationMultiplier, 0f, 2.5f);
                float mag = Mathf.Clamp(_effects.CameraShakeMag * Config.Current.Accessibility.TeslaShakeMagnitudeMultiplier, 0f, 6);

                _cameraShake.StartShake(duration, mag);
            }
        }

        private void PlaySoundOnEnable()
        {
            if (_active)
            {
                Fabric.EventManager.Instance.PostEvent(_effects.AudioOnEnabled, EventAction.PlaySound, null, T.gameObject);
            }
        }

        public void AlignmentRectifierStarted()
        {
            // Only the local player's ram enters the rectifying state.
            _rectifying = _isMe;
        }

        public void AlignmentRectifierEnded()
        {
            _rectifying = false;
        }
    }
}
