/*
 * Sets up every preloaded machine of one remote player on this client. Player-level data is
 * recorded once, then each machine gets its grid cells tagged, input wrappers and containers
 * registered, a pose applied and a physics updater fed from remote history attached. A second pass
 * colours and announces the machines. An owner already in the total names list counts as
 * reconnecting: cluster, root, rigidbody and map registration, wheel and overclock setup and
 * colouring are skipped, and the machine's cubes are cured instead. Machine 0 gets the spawn pose
 * and stays active; the others are placed below the origin and deactivated after being announced.
 */
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;
using System.Collections.Generic;
using Utility;

namespace Simulation
{
    class RegisterMachineClientCommandBase
    {
        const float RAYCAST_DIST = 16f;
        const float GROUND_CLEARANCE = 0.2f;
        const float ROTATION_CAST_OFFSET = 2f;
        /// <summary>
        /// Setters are public for injection, while getters are private or protected, so subclasses
        /// can read only the protected ones.
        /// </summary>
        [Inject(true)] public DrivingSeatsContainer drivingSeatsContainer { private get; set; }
        [Inject(true)] public PlayerKillsContainer playerKillsContainer { private get; set; }
        [Inject(true)] public PlayerNamesContainer playerNamesContainer { private get; set; }
        [Inject(true)] public TotalPlayerNamesContainer totalPlayerNamesContainer { private get; set; }
        [Inject(true)] public LivePlayersContainer livePlayersContainer { private get; set; }
        [Inject(true)] public NetworkMachineManager machineManager { protected get; set; }
        [Inject(true)] public RigidbodyDataContainer rigidbodyDataContainer { private get; set; }
        [Inject(true)] public InputWrapperContainer inputWrapperContainer { private get; set; }
        [Inject(true)] public MachineClusterContainer machineClusterContainer { protected get; set; }
        [Inject(true)] public WeaponsContainer weaponsContainer { private get; set; }
        [Inject(true)] public PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Inject(true)] public PlayerModifierContainer playerModifiersContainer { private get; set; }
        [Inject(true)] public WeaponRaycastContainer weaponRaycastContainer { private get; set; }
        [Inject(true)] public MachineRootContainer machineRootcontainer { protected get; set; }
        [Inject(true)] public MachineTimeManager machineTimeManager { protected get; set; }
        [Inject(true)] public IMonoBehaviourFactory monoBehaviourFactory { protected get; set; }
        [Inject(true)] public RemoteClientHistoryClient remoteClientHistory { protected get; set; }
        [Inject(true)] public IServerTimeClient serverTime { protected get; set; }
        [Inject(true)] public MachineSimulationBuilder machineSimulationBuilder { protected get; set; }
        [Inject(true)] public ICommandFactory commandFactory { protected get; set; }
        [Inject(true)] public DestructionManager destructionManager { protected get; set; }
        [Inject(true)] public WeaponListUtility weaponListUtility { protected get; set; }
        [Inject(true)] public MachineSpawnDispatcher networkMachineDispatcher { protected get; set; }
        [Inject(true)] public LobbyGameStartPresenter lobbyGameStartPresenter { private get; set; }
        [Inject(true)] public MachinePreloader machinePreloader { private get; set; }
        [Inject(true)] public NetworkInputRecievedManager inputRecievedManager { private get; set; }
        [Inject(true)] public CustomClasses.Simulation.MachinesContainer altMachinesContainer { private get; set; }
        [Inject(true)] public CameraHelper cameraHelper { private get; set; }
        [Inject(true)] public MachineRespawner respawner { private get; set; }
        [Inject(true)] public MachineInfoContainer machineInfoContainer { private get; set; }
        [Inject(true)] public OverclockerEffectsManager ocEffectsManager { private get; set; }
        /// <summary>
        /// The machine count comes from the preloader by player name, so a name with no preloaded
        /// machines registers only player data and announces nothing. Example: with 3 preloaded
        /// machines, machine 0 goes to the spawn pose, and machines 1 and 2 are placed from 2 units
        /// below the origin and switched off in the second loop.
        /// </summary>
        protected virtual void Register(
        int owner,
        int teamId,
        Dictionary<uint, int> damage,
        Vector3 spawnPosition,
        Quaternion spawnRotation,
        Vector3? spawnCom,
        string playerName,
        int kills
        )
        {
            // Reconnect is decided by whether the owner id is already registered, not by the name.
            bool reconnect = totalPlayerNamesContainer.IsPlayerRegistered(owner);
            if (reconnect)
            {
                Console.Log(playerName + " is reconnecting");
            }
            else
            {
                // Adding the owner here makes any later Register for the same owner count as a
                // reconnect.
                totalPlayerNamesContainer.RegisterNewPlayer(owner, playerName);
            }
            // i is the number of preloaded machines for this name; it is also registered as the
            // player's machine count.
            int i = machinePreloader.GetMachineCount(playerName);
            RegisterPlayerData(owner, teamId, i, playerName, kills);
            for (int j = 0; j < i; j++)
            {
                var preloadedMachine = machinePreloader.GetPreloadedMachine(playerName, j);
                // Every board is switched on for setup; all but machine 0 are switched off again
                // in the second loop.
                preloadedMachine.machineBoard.SetActive(true);
                MachineInputWrapperRemoteClient wrapper;
                // wrapper comes back as the input wrapper of the last rigidbody in rbData and is
                // later handed to the wheel graphics.
                InitialiseMachine(owner, j, preloadedMachine, damage, out wrapper);
                RegisterMachineData(owner, j, preloadedMachine, reconnect);
                if (j == 0)
                {
                    // SetSpawnPosition takes the pose by ref, so any adjustment it makes is what
                    // gets applied to the rigidbody.
                    GameUtility.SetSpawnPosition(preloadedMachine, ref spawnRotation, ref spawnPosition, RAYCAST_DIST, spawnCom);
                    ApplyCurrentRigidbodyTransforms(owner, j, preloadedMachine, spawnPosition, spawnRotation);
                }
                else
                {
                    // Extra machines start from identity rotation 2 units below the origin, with a
                    // 0.1 distance and no centre of mass, instead of the spawn pose.
                    Quaternion rot = Quaternion.identity;
                    Vector3 pos = Vector3.up * -2;
                    GameUtility.SetSpawnPosition(preloadedMachine, ref rot, ref pos, 0.1f, null);
                    ApplyCurrentRigidbodyTransforms(owner, j, preloadedMachine, pos, rot);
                }
                // Wheel replacement, track graphics and overclock hookup run only on first
                // registration.
                if (!reconnect)
                {
                    ReplaceWheelGraphics(owner, preloadedMachine, wrapper);
                    TankTrackGraphics.UpdateTrackGraphics(preloadedMachine, cameraHelper);
                    // The overclock manager can be absent, and only a fire timing that implements
                    // IOverclockable is added.
                    if (ocEffectsManager != null)
                    {
                        IOverclockable ocComp = preloadedMachine.fireTiming as IOverclockable;
                        if (ocComp != null)
                        {
                            ocEffectsManager.AddComponentForRemote(owner, ocComp);
                        }
                    }
                }
                else
                {
                    respawner.CurePlayerCubes(owner, j, false, true, null);
                }
            }
            // enemy is worked out once per player and applied to every machine's colours.
            bool enemy = !playerTeamsContainer.IsOnMyTeam(TargetType.Player, owner);
            // Example: with a local team of 250 and a teamId of 0, enemy becomes false whatever
            // the team lookup returned.
            if (LobbyClientUnity.GetMyTeam() == 250 && teamId == 0) //disable friendly fire if player is not in a team
            {
                enemy = false;
            }
            // This second pass runs only after every machine has been built, placed and registered
            // by the first loop.
            for (int j = 0; j < i; j++)
            {
                var preloadedMachine = machinePreloader.GetPreloadedMachine(playerName, j);
                if (!reconnect)
                {
                    TeamColourUtility.SetRobotTeamColors(
                        enemy,
                        preloadedMachine.machineBoard,
                        playerTeamsContainer.GetPlayerTeam(TargetType.Player, owner),
                        false,
                        setLaserColour: true,
                        enableEffect: false
                    );
                }
                // The spawn event is raised for every machine, on reconnect as well, with its
                // index j.
                networkMachineDispatcher.RaisePlayerSpawnedIn(owner, j, teamId, playerName, preloadedMachine);
                Console.Log(string.Format("registered remote machine {0}/{1}", playerName, j));
                if (j != 0)
                {
                    preloadedMachine.machineBoard.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Sets the pose on the first rigidbody entry only, writing both the rigidbody and its
        /// transform's local values. The updater is attached only after the machine has been
        /// positioned.
        /// </summary>
        void ApplyCurrentRigidbodyTransforms(int owner, int machineId, PreloadedMachine preloadedMachine, Vector3 position, Quaternion rotation)
        {
            preloadedMachine.rbData[0].rigidBody.position = position;
            preloadedMachine.rbData[0].rigidBody.rotation = rotation;
            preloadedMachine.rbData[0].rigidBody.transform.localPosition = position;
            preloadedMachine.rbData[0].rigidBody.transform.localRotation = rotation;
            SetupMachineUpdaterForPlayer(owner, machineId, preloadedMachine);
        }
        void InitialiseMachine(int owner, int machineId, PreloadedMachine preloadedMachine, Dictionary<uint, int> damage, out MachineInputWrapperRemoteClient wrapper)
        {
            // The true argument includes inactive children, so every grid cell under the board is
            // stamped with this player and machine index.
            var locations = preloadedMachine.machineBoard.GetComponentsInChildren<CubeGridLocation>(true);
            for (int i = 0; i < locations.Length; i++)
            {
                locations[i].machineId = machineId;
                locations[i].playerId = owner;
            }
            preloadedMachine.inputWrappers = AddRemoteClientInputWrappersForPlayer(owner, preloadedMachine.rbData, out wrapper);
            ApplyDamage(owner, preloadedMachine, damage);
        }
        /// <summary>
        /// Each CubeWheel is replaced by an IndependentWheelGraphics that is initialised from the
        /// wheel, its WheelGraphics and its WheelCollider, and those three components are then
        /// destroyed.
        /// </summary>
        void ReplaceWheelGraphics(int owner, PreloadedMachine preloadedMachine, MachineInputWrapperRemoteClient wrapper)
        {
            CubeWheel[] cubeWheels = preloadedMachine.rbData[0].rigidBody.GetComponentsInChildren<CubeWheel>();
            for (int i = 0; i < cubeWheels.Length; ++i)
            {
                CubeWheel wheelCube = cubeWheels[i];
                WheelGraphics graphics = wheelCube.gameObject.GetComponent<WheelGraphics>();
                WheelCollider wheelCollider = wheelCube.gameObject.GetComponentInChildren<WheelCollider>();
                IndependentWheelGraphics wheelGraphics = wheelCube.gameObject.AddComponent<IndependentWheelGraphics>();
                wheelGraphics.InitialiseFromWheelGraphics(owner, wheelCube, graphics, wheelCollider, preloadedMachine.drivingSeat, wrapper, playerModifiersContainer, cameraHelper);
                GameObject.Destroy(wheelCube);
                GameObject.Destroy(graphics);
                GameObject.Destroy(wheelCollider);
            }
            // Motor audio, if the component is present, is initialised with false.
            MachineMotorAudio audioScript = preloadedMachine.rbData[0].rigidBody.gameObject.GetComponent<MachineMotorAudio>();
            if (audioScript != null) audioScript.Initialize(false);
        }
        void ApplyDamage(int owner, PreloadedMachine preloadedMachine, Dictionary<uint, int> damage)
        {
        }

        /// <summary>
        /// Builds one remote input wrapper per rigidbody through the MonoBehaviour factory and
        /// registers each with the input manager for this player. The out wrapper ends as the last
        /// one built, or null when rbData is empty.
        /// </summary>
        protected List<MachineInputWrapperRemoteClient> AddRemoteClientInputWrappersForPlayer(int player, List<RBEntity> rbData, out MachineInputWrapperRemoteClient wrapper)
        {
            wrapper = null;
            var result = new List<MachineInputWrapperRemoteClient>();
            foreach (var newRigidBody in rbData)
            {
                var newWrapper = monoBehaviourFactory.Build(() => newRigidBody.rigidBody.gameObject.AddComponent<MachineInputWrapperRemoteClient>());
                result.Add(newWrapper);
                wrapper = newWrapper;
                inputRecievedManager.RegisterUsersInputWrapper(player, newWrapper);
            }
            return result;
        }

        protected void SetupMachineUpdaterForPlayer(int player, int machineId, PreloadedMachine preloadedMachine)
        {
            // History must be added first, because the updater below is built from
            // GetMachineHistory for the same player and machine.
            remoteClientHistory.AddMachine(player, machineId, preloadedMachine.rbData);
            var mUpdate = preloadedMachine.rbData[0].rigidBody.gameObject.AddComponent<RemoteMachineTicker>();
            // The updater is stored on a RemoteMachineTicker attached to rigidbody 0, then
            // registered with the time manager under this player and machine.
            IMachineUpdater updater = mUpdate.updater = new MachineUpdaterClientPhysics(player, remoteClientHistory.GetMachineHistory(player, machineId), preloadedMachine.rbData, preloadedMachine.weaponRaycast, serverTime, commandFactory, preloadedMachine.allCubes, preloadedMachine.machineInfo.InitialCenterOfMass);
            machineTimeManager.RegisterUpdater(player, machineId, updater);
        }
        /// <summary>
        /// Registered once per Register call; it records the machine count and makes machine 0 the
        /// active machine.
        /// </summary>
        protected void RegisterPlayerData(int playerId, int teamId, int machineCount, string name, int kills)
        {
            altMachinesContainer.RegisterMachineCount(playerId, machineCount);
            altMachinesContainer.SetActiveMachineId(playerId, 0);
            playerNamesContainer.RegisterPlayerName(playerId, name);
            playerKillsContainer.RegisterPlayerKills(playerId, kills);
            playerTeamsContainer.RegisterPlayerTeam(TargetType.Player, playerId, teamId);
            livePlayersContainer.MarkAsLive(TargetType.Player, playerId);
            playerModifiersContainer.RegisterPlayer(playerId);
        }
        protected void RegisterMachineData(int playerId, int machineId, PreloadedMachine preloadedMachine, bool reconnect)
        {
            RegisterMachine(playerId, machineId, preloadedMachine, reconnect);
        }
        void RegisterMachine(int playerId, int machineId, PreloadedMachine preloadedMachine, bool reconnect)
        {
            // Example: a board named Robot for player 3, machine 1 is renamed Robot_3_1.
            preloadedMachine.machineBoard.name = preloadedMachine.machineBoard.name + "_" + playerId + "_" + machineId;
            // Cluster, root, rigidbody and map entries are registered only on first join; info,
            // weapons, weapon raycast and driving seat are registered on every call.
            if (!reconnect)
            {
                machineClusterContainer.RegisterMachineCluster(TargetType.Player, playerId, machineId, preloadedMachine.machineCluster);
                machineRootcontainer.RegisterMachineRoot(TargetType.Player, playerId, machineId, preloadedMachine.machineBoard);
                rigidbodyDataContainer.RegisterRigidBodyData(TargetType.Player, playerId, machineId, preloadedMachine.rbData[0].rigidBody);
                machineManager.RegisterMachineMap(TargetType.Player, playerId, machineId, preloadedMachine.machineMap);
            }
            machineInfoContainer.RegisterInfo(TargetType.Player, playerId, machineId, preloadedMachine.machineInfo);
            weaponsContainer.RegisterWeapons(playerId, machineId, preloadedMachine.weaponList);
            weaponRaycastContainer.RegisterWeaponRaycast(playerId, machineId, preloadedMachine.weaponRaycast);
            drivingSeatsContainer.RegisterDrivingSeat(TargetType.Player, playerId, machineId, preloadedMachine.drivingSeat);
        }
    }
}
