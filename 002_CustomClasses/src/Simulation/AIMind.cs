/*
 * Drives one AI machine through Unity's lifecycle and a late tick. Initialise builds the move
 * machine from the drive seat and cubes, and it must run before Start, because Start hands that
 * machine's input wrapper to the shooting behaviour. Start registers with the manager and builds
 * the steering, kinematic, target-detection and shooting helpers from the injected containers and
 * the spawner's settings. Each late tick then chooses between aiming, shooting and idling, and
 * after a one-second warm-up it steers and moves. OnEnable and OnDisable add this object to the
 * late-tick list and remove it again.
 */
using Svelto.DataStructures;
using UnityEngine;
using Svelto.IoC;
using Random = UnityEngine.Random;
using CustomClasses.Simulation;
using Framework.Tick;

namespace Simulation
{
    public sealed class AIMind : MonoBehaviour, ILateTickable
    {
        public bool isPaused
        {
            // Reads false until Start has created the kinematic controller.
            get { return _kinematicAIController != null && _kinematicAIController.isPaused; }
        }

        [Inject] internal AIManager                 aiManager            { private get; set; }
        [Inject] internal IMonoBehaviourFactory     monoBehaviourFactory { private get; set; }
        [Inject] internal DrivingSeatsContainer     drivingSeatsContainer  { private get; set; }
        [Inject] internal PlayerTeamsContainer      playerTeamsContainer { private get; set; }
        [Inject] internal RigidbodyDataContainer    rigidbodyDataContainer { private get; set; }
        [Inject] internal MachinesContainer         machineContainer { private get; set; }
        [Inject] internal LivePlayersContainer      livePlayersContainer { private get; set; } 
        [Inject] internal CubeHealingPropagator     cubeHealingPropagator { private get; set; }
        
        public float            maxSpeed                 { get; set; }
        public float            maxTurningSpeed          { get; set; }
        public bool             largeMachine             { get; set; }
        public float            totalLifeTime            { get; set; }
        public float            respawnAfterStuck        { get; set; }
        public float            respawnDistance          { get; set; }
        public AIShootingInfo   shootingInfo             { get; set; }
        public Transform        T                        { get; private set; }
        public PathNode         nextPathNode
        {
            // The getter reports the steering target, but the setter only stores a pending node,
            // which UpdateAIGoal passes on when steering has no target.
            get
            {
                if(_steeringBehaviour != null)
                    return _steeringBehaviour.targetPathNode;
                return null;
            }

            set { _nextPathNode = value; }
        }
        public AISpawner        mySpawner                { private get; set; }
        internal AIMoveMachine  moveMachine              { get; private set; }
        public int              aiIndex                  { get; set; }
        public int              aiTeam;
        
        PathNode                _nextPathNode;

        AISteeringBehaviour             _steeringBehaviour;
        KinematicAIController           _kinematicAIController;
        AITargetDetectorBehaviour       _targetDetector;
        AIShootingBehaviour             _shootingBehaviour;
        
        /// <summary>
        /// Counts down from one second, and steering and movement stay off until it goes negative.
        /// </summary>
        float _inputCooldownTime = 1f;
        /// <summary>
        /// The shooting phase ends once _shootingTimer drops below this negative threshold.
        /// </summary>
        float _nextTimerUpdate = -4f;
        /// <summary>
        /// While this is zero or more, the AI only aims at the target. Once it is negative and a
        /// target is found, the AI fires. With the start values of 1 and -4, it aims for 1 s and
        /// then fires for about 4 s of target time before the timer is reset.
        /// </summary>
        float _shootingTimer = 1f;
        /// <summary>
        /// Starts above 5, so an AI with no target at first looks straight ahead at once.
        /// </summary>
        float _timeWithNoTarget = 60f;

        AIWeaponRaycast _weaponRaycast;
        RobotClass      _robotClass;
        Rigidbody       _rb;
        
        // -------------------------------------------------------------
        void Awake()
        {
            T = transform;
            _rb = T.GetComponent<Rigidbody>();
            // Added in Awake so that it exists before Start passes it to the shooting behaviour.
            _weaponRaycast = gameObject.AddComponent<AIWeaponRaycast>();
        }

        // -------------------------------------------------------------

        internal void Initialise(InstantiatedCube drivingSeat, FasterList<Transform> allCubes, int team, 
                                    RobotClass roboClass)
        {
            aiTeam = team;
            _robotClass = roboClass;
            // The speeds are passed by value here, so maxSpeed and maxTurningSpeed must be set
            // before Initialise for the move machine to see them.
            moveMachine = new AIMoveMachine(gameObject, drivingSeat, allCubes, maxSpeed, maxTurningSpeed, 
                                            roboClass);
        }
        
        // -------------------------------------------------------------
        
        void Start()
        {
            aiManager.RegisterAIMind(this);
            _steeringBehaviour = new AISteeringBehaviour(T, maxSpeed, moveMachine);
            var toggleKinematicVisibility = monoBehaviourFactory.Build(() => gameObject.AddComponent<ToggleKinematicForVisibility>());
            toggleKinematicVisibility.InitialiseKinematicVisibility(mySpawner.toggleKinematicInfo);
            _kinematicAIController = gameObject.AddComponent<KinematicAIController>();
            _kinematicAIController.Initialise(toggleKinematicVisibility, _steeringBehaviour, mySpawner.kinematicAIInfo);
            
            _targetDetector = new AITargetDetectorBehaviour(T, drivingSeatsContainer, playerTeamsContainer, 
                rigidbodyDataContainer, machineContainer, shootingInfo, livePlayersContainer, cubeHealingPropagator,
                aiTeam);
            
            // Relies on moveMachine, so Initialise must already have run.
            _shootingBehaviour = new AIShootingBehaviour(T, moveMachine.inputWrapper, _weaponRaycast,
            	shootingInfo.ShootWithinDegrees, RobotClassUtility.GetWeaponCategory(_robotClass));
        }
        
        // -------------------------------------------------------------

        void OnEnable()
        {
            TickBehaviour.Instance.AddLate(this);
        }
	
        void OnDisable()
        {
            TickBehaviour.Instance.RemoveLate(this);
        }

        public void LateTick(float deltaSec)
        {
            // Skips all AI work while game time is frozen or the tick has no duration.
            if (Time.timeScale > 0 && deltaSec > 0)
                UpdateAIGoal(deltaSec, isPaused);
        }

        void UpdateAIGoal(float deltaTime, bool paused)
        {
            // When paused, only shooting keeps ticking, and every movement input is zeroed so the
            // machine stops. Detection and steering are skipped.
            if (paused)
            {
                _shootingBehaviour.Tick(deltaTime);
                moveMachine.inputWrapper.forwardAxis = 0f;
                moveMachine.inputWrapper.horizontalAxis = 0f;
                moveMachine.inputWrapper.moveDown = false;
                moveMachine.inputWrapper.moveUpwards = false;
                return;
            }
            
            if (_steeringBehaviour.targetPathNode == null && _nextPathNode != null)
                _steeringBehaviour.targetPathNode = _nextPathNode;

            var targetFound = _targetDetector.DetectTarget();
            _shootingBehaviour.Tick(deltaTime);
            
            // In this mode the timer is forced to -1 on every tick. The AI therefore never enters
            // the aim-only phase and never reaches the reset threshold of -5 to -3.
            if (Config.Current.PracticeMode.NewSingleplayerIsTeamMode)
                _shootingTimer = -1f;
            
            if (targetFound)
            {
                // A value above 5 is capped to 4.5 so that tracking counts down quickly, to no
                // less than 0. The longer the target was held, the longer the AI waits after
                // losing it: a value of 0 takes 5 s to pass 5 again, while 4.5 takes 0.5 s.
                if(_timeWithNoTarget > 5f)
                    _timeWithNoTarget = 4.5f;
                    
                _timeWithNoTarget-= deltaTime;
                if (_timeWithNoTarget < 0f)
                    _timeWithNoTarget = 0f;
            }
            else
            {
                _timeWithNoTarget += deltaTime;
                if (_timeWithNoTarget > 5f)
                    _shootingBehaviour.AimAt(_rb.worldCenterOfMass + T.up * .4f + T.forward * 512);
            }

            if (_shootingTimer >= 0)
            {
                moveMachine.combatAI = true;
                // Railgun machines keep their path steering, and other weapons steer toward the
                // target within the approach radius.
                if (shootingInfo.weaponCategory != WeaponCategory.RailGun)
                {
                    _steeringBehaviour.targetPosition = _targetDetector.targetPosition;
                    _steeringBehaviour.targetPathRadius = shootingInfo.TargetApproachPathRadius;
                }
                _shootingBehaviour.AimAt(_targetDetector.targetPosition);
                _shootingTimer-= deltaTime;
            }
            else if (targetFound)
            {
                moveMachine.combatAI = true;
                if (shootingInfo.weaponCategory != WeaponCategory.RailGun)
                {
                    _steeringBehaviour.targetPosition = _targetDetector.targetPosition;
                    _steeringBehaviour.targetPathRadius = shootingInfo.TargetApproachPathRadius;
                }
                _shootingBehaviour.ShootAt(_targetDetector.targetPosition);
                _shootingTimer -= deltaTime;
                // For example, a timer that falls below -4 is reset to 2.5–3.5 s of aiming, and
                // the next firing window runs down to a new threshold between -5 and -3, so it
                // lasts about 3–5 s.
                if (_shootingTimer < _nextTimerUpdate)
                {
                    _shootingTimer = Random.Range(2.5f, 3.5f);
                    _nextTimerUpdate = Random.Range(-5f, -3f);
                }
            }
            else
            {
                moveMachine.combatAI = false;
            }
          
            // This return comes after the combat logic, so the AI can aim and fire during the
            // warm-up but cannot move.
            if (_inputCooldownTime >= 0f)
            {
                _inputCooldownTime -= deltaTime;
                return;
            }            
            
            // The steering runs first, so the move machine ticks with this tick's direction.
            _steeringBehaviour.Tick(deltaTime);
            moveMachine.moveDirection = _steeringBehaviour.moveDirection;
            moveMachine.Tick(deltaTime);
        }
        
        // -------------------------------------------------------------

        void OnDestroy()
        {
            // Undoes the registration made in Start and frees the spawner slot, which needs
            // mySpawner to be set.
            aiManager.UnRegisterAIMind(this);
            mySpawner.FreeSpawnSlot();    
        }
        
    }
    
    // -------------------------------------------------------------

    [System.Serializable]
    public sealed class AIShootingInfo
    {
        /// <summary>
        /// Of these values, only ShootWithinDegrees and TargetApproachPathRadius are read in AIMind
        /// itself; the whole object is also passed to the target detector.
        /// </summary>
        public float TargetAcquisitionAngle = 180;       
        public float FollowTargetWithinRanges = 50f;
        public float TargetApproachPathRadius = 4;
        public float ShootWithinDegrees = 5f;
        public bool  RequireLineOfSightToFindTarget = true;

        /// <summary>
        /// Unity does not serialize these non-public fields, so they cannot be set in the
        /// inspector. weaponCategory decides the railgun steering exception.
        /// </summary>
        internal WeaponCategory weaponCategory;
        internal float          modifier;
    }
}
