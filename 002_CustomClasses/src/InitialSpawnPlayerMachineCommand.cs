/*
 * Starts the local player's first machine when Execute runs. If a replay is being recorded, it
 * starts replay ticking; it then applies the battle frame-rate cap and starts the planet through
 * WorldSwitching. Next it fetches the preloaded machine for the lobby player name and announces it
 * by dispatching OnMachineSpawned. Inject must run before Execute, because StartSwitch reads
 * owner, position and rotation from the stored spawn-point dependency. The other collaborators
 * arrive through the injected properties.
 */
using UnityEngine;
using Svelto.Command;
using Svelto.ServiceLayer;
using Svelto.IoC;
using CustomClasses.ReplaySystem;
using NetworkEvents;
using Framework.Communication.Dispatcher;

/// <summary>
/// Command that handles spawning of initial machine for the player
/// </summary>
internal class InitialSpawnPlayerMachineCommand : ICommand, IInjectableCommand
{
    [Inject(true)]
    public WorldSwitching worldSwitch
    {
        private get;
        set;
    }

    [Inject(true)]
    public IServiceRequestFactory serviceFactory
    {
        private get;
        set;
    }

    [Inject(true)]
    public MachineSimulationBuilder machineSimulationBuilder
    {
        private get;
        set;
    }

    [Inject(true)]
    public IMonoBehaviourFactory monoBehaviourFactory
    {
        private get;
        set;
    }

    [Inject(true)]
    public IPlayerLevel playerLevel
    {
        private get;
        set;
    }

    [Inject(true)]
    public MachinePreloader machinePreloader
    {
        private get;
        set;
    }

    [Inject(true)]
    public IReplayTicker replayTicker
    {
        private get;
        set;
    }

    protected IEventDispatcher _eventDispatcher;
    protected SpawnPointDependency _dependency;

    public InitialSpawnPlayerMachineCommand(IEventDispatcher eventDispatcher)
    {
        _eventDispatcher = eventDispatcher;
    }

    public ICommand Inject<T>(T dependency)
    {
        // The `as` cast gives null for any argument that is not a SpawnPointDependency, and
        // StartSwitch then throws when it reads _dependency.
        _dependency = dependency as SpawnPointDependency;
        return this;
    }

    public void Execute()
    {
        StartSwitch();
    }

    protected virtual void StartSwitch()
    {
        if (ReplayManager.Status == ReplayStatus.Recording)
        {
            replayTicker.StartTicking();
        }

         //override options if needed
        Application.targetFrameRate = Config.Current.Graphics.BattleMaxFPS;

        // The planet is started before the spawn event is dispatched, so listeners see the world
        // already switched.
        worldSwitch.StartPlanet();

        string playerName = LobbyClientUnity.PlayerName;
        PreloadedMachine machine = machinePreloader.GetPreloadedMachine(playerName, 0);
        // Position and rotation come from the spawn dependency, while the centre of mass is read
        // from the preloaded machine's first rigidbody record, so rbData must hold at least one
        // entry.
        MachineDefinitionDependency machineDefDependency = new MachineDefinitionDependency(_dependency.owner, -1, _dependency.position, _dependency.rotation, playerName, 0, machine.rbData[0].rigidBody.centerOfMass);

        // Listeners receive both the definition built above and the preloaded machine cluster as
        // event arguments.
        _eventDispatcher.Dispatch<NetworkLocalEvent>(NetworkLocalEvent.OnMachineSpawned, machineDefDependency, machine.machineCluster);

    }
}
