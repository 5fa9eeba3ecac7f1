/*
 * Places the four preloaded fusion towers from server data handed in through Inject. For each
 * position it activates the tower, sets cube health from its team, registers it in the shared
 * containers, marks it on the minimap, moves its rigidbody to the server's pose, then tells the
 * tower engine and spawn dispatcher and applies any synced damage. Inject must run before Execute,
 * since every step reads the stored dependency.
 */
using System;
using System.Linq;
using CustomClasses;
using Svelto.Command;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    internal sealed class SpawnFusionTowerClientCommand : ICommand, IInjectableCommand
    {
        const float HEIGHT_OFFSET = 2.4f;

        /// <summary>
        /// Services filled by the injection container before Execute runs.
        /// </summary>
        [Inject(true)]
        public MachineClusterContainer      machineClusterContainer               { private get; set; }

        [Inject(true)]
        public DrivingSeatsContainer        drivingSeatsContainer                { private get; set; }

        [Inject(true)]
        public MachineSimulationBuilder     machineSimulationBuilder             { private get; set; }

        [Inject(true)]
        public MachineRootContainer         machineRootContainer                 { private get; set; }

        [Inject(true)]
        public RigidbodyDataContainer       rigidbodyDataContainer               { private get; set; }

        [Inject(true)]
        public LivePlayersContainer         livePlayersContainer                 { private get; set; }

        [Inject(true)]
        public PlayerTeamsContainer         playerTeamsContainer                 { private get; set; }

        [Inject(true)]
        public MachineInfoContainer         machineInfoContainer                 { private get; set; }

        [Inject(true)]
        public NetworkMachineManager        machineManager                       { private get; set; }

        [Inject(true)]
        public WeaponListUtility            weaponListUtility                    { private get; set; }

        [Inject(true)]
        public MinimapPresenter             minimapPresenter                     { private get; set; }

        [Inject(true)]
        public FusionTowerEngine            towerEngine                          { private get; set; }

        [Inject(true)]
        public LobbyServiceLayer.ILobbyRequestFactory lobbyServiceFactory        { private get; set; }

        [Inject(true)]
        public MachineSpawnDispatcher       spawnDispatcher                      { private get; set; }

        [Inject(true)]
        public ApplySyncDamage              applySyncDamage                      { private get; set; }

        [Inject(true)]
        public NormalModePreloader          normalModePreloader                  { private get; set; }

        [Inject(true)]
        public TeamBaseData                 teamBaseData                         { private get; set; }

        private GetFusionTowerDependency _dependency;

        /// <summary>
        /// Stores the spawn data and returns this so the command can be injected and executed in
        /// one chain; a dependency of another type is stored as null.
        /// </summary>
        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as GetFusionTowerDependency;
            return this;
        }


        public void Execute()
        {
            SpawnTowers();
        }

        /// <summary>
        /// Towers are built in the order top, right, bot, left.
        /// </summary>
        void SpawnTowers()
        {
            BuildTower(FusionTowerPosition.top);
            BuildTower(FusionTowerPosition.right);
            BuildTower(FusionTowerPosition.bot);
            BuildTower(FusionTowerPosition.left);
        }

        void BuildTower(FusionTowerPosition position)
        {
            // The position enum value is the index into every array of the dependency.
            int team = _dependency.teams[(int)position];

            // A team byte of 255 becomes -1, which the health and team steps treat as no team.
            if (team == 255)
                team = -1;

            PreloadedMachine tower = normalModePreloader.GetPreloadedTower((int) position);
            tower.machineBoard.SetActive(true);

            // Health is set before the tower is registered or announced, so listeners see the
            // final values.
            SetAllCubesHealth(tower.allCubes, teamBaseData.protoniumHealth, teamBaseData.neutralProtoniumHealthScalar, team);

            RegisterTowerData(tower, (int) position);

            minimapPresenter.RegisterTowerPosition(_dependency.positions[(int) position], (int) position);

            // Must run after registration so the registered rigidbody is the one being moved.
            ApplyCurrentRigidbodyTransforms(tower, _dependency.positions[(int) position], _dependency.rotations[(int) position]);

            towerEngine.TowerBuilt(position, tower);

            // Raised after the tower engine has the tower, with the team already turned into -1
            // when it has none.
            spawnDispatcher.RaiseEntitySpawnedIn(TargetType.FusionTower, (int) position, team, tower);

            // Without the damage service the tower keeps full health and only a warning is logged.
            if (applySyncDamage != null)
                applySyncDamage.Apply(_dependency.damage[(int) position], tower, TargetType.FusionTower, (int) position);
            else
                Utility.Console.LogWarning("ApplyDamageSync missing - not applying sync damage.");
        }

        /// <summary>
        /// Only towers with no team use the neutral scale, e.g. health 1000 with scale 0.45 gives
        /// 450. totalHealth stays at the full value, and CeilToInt rounds any fraction up.
        /// </summary>
        void SetAllCubesHealth(FasterList<InstantiatedCube> allCubes, int health, float neutralProtoniumHealthScalar, int team)
        {
            if (team != -1)
                neutralProtoniumHealthScalar = 1f;

            for (int i = 0; i < allCubes.Count; i++)
            {
                allCubes[i].health = Mathf.CeilToInt(health * neutralProtoniumHealthScalar);
                allCubes[i].totalHealth = health;
            }
        }

        /// <summary>
        /// Registers the tower under its position index in every shared container, always as
        /// machine 0, using its first rigidbody.
        /// </summary>
        void RegisterTowerData(PreloadedMachine preloadedMachine, int positionIndex)
        {                
            machineClusterContainer.RegisterMachineCluster(TargetType.FusionTower, positionIndex, 0, preloadedMachine.machineCluster);
            machineRootContainer.RegisterMachineRoot(TargetType.FusionTower, positionIndex, 0, preloadedMachine.machineBoard);
            rigidbodyDataContainer.RegisterRigidBodyData(TargetType.FusionTower, positionIndex, 0, preloadedMachine.rbData[0].rigidBody);
            machineInfoContainer.RegisterInfo(TargetType.FusionTower, positionIndex, 0, preloadedMachine.machineInfo);
            machineManager.RegisterMachineMap(TargetType.FusionTower, positionIndex, 0, preloadedMachine.machineMap);
            drivingSeatsContainer.RegisterDrivingSeat(TargetType.FusionTower, positionIndex, 0, preloadedMachine.drivingSeat);
            livePlayersContainer.MarkAsLive(TargetType.FusionTower, positionIndex);

            // Reads the raw byte again, so 255 here stands for no team.
            byte team = _dependency.teams[positionIndex];

            // Towers with no team get team -1 and no minimap owner or team colours.
            if (team == 255)
            {
                playerTeamsContainer.RegisterPlayerTeam(TargetType.FusionTower, positionIndex, -1);
            }
            else
            {
                // The tower counts as friendly when its team equals the local player's team.
                bool isFriendlyTower = LobbyClientUnity.GetMyTeam() == team;
                playerTeamsContainer.RegisterPlayerTeam(TargetType.FusionTower, positionIndex, team);
                minimapPresenter.SetTowerOwner(isFriendlyTower, positionIndex, team);
                // The first argument is true for enemy towers, so colouring depends on
                // friendliness as well as the team.
                TeamColourUtility.SetRobotTeamColors(!isFriendlyTower, preloadedMachine.machineBoard, team, false, true, false);
            }
        }

        /// <summary>
        /// The given position is where the driving seat should be, so the root is found by
        /// subtracting the seat's rotated local offset. E.g. seat local (0, 1, 2), identity
        /// rotation and position (10, 5, 0) give root (10, 4, -2).
        /// </summary>
        void ApplyCurrentRigidbodyTransforms(PreloadedMachine preloadedMachine, Vector3 position, Quaternion rotation)
        {
            // Apply positions and rotations, because the server's view of things will be a bit different from wherever the prefab 
            // is on the map by the time it gets there.
            Vector3 rootPos = position - rotation * preloadedMachine.drivingSeat.localPosition;
            // The rigidbody is then lowered by 2.4, so in the example it ends at (10, 1.6, -2).
            preloadedMachine.rbData[0].rigidBody.position = rootPos - new Vector3(0f, HEIGHT_OFFSET, 0f);
            preloadedMachine.rbData[0].rigidBody.rotation = rotation;
        }
    }
}
