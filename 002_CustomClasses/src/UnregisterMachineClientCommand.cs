/*
 * Tears down a player's machine on the client. Inject stores a MachineDestroyedDependency and
 * returns the command, and Execute unregisters its owner. Unregistering first cures the player's
 * cubes and reads the name and machine count. It then raises a spawned-out event and removes the
 * player from each injected container in turn. Finally it destroys the scene objects named after
 * that player's machine updater.
 */
using Mothership;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;
using Utility;

sealed class UnregisterMachineClientCommand : ICommand, IInjectableCommand
{
    MachineDestroyedDependency _dependency;

    [Inject(true)]
    public DrivingSeatsContainer drivingSeatsContainer { private get; set; }

    [Inject(true)]
    public PlayerKillsContainer playerKillsContainer { private get; set; }
   
    [Inject(true)]
    public PlayerNamesContainer playerNamesContainer { private get; set; }

    [Inject(true)]
    public PlayerModifierContainer playerModifiersContainer { private get; set; }

    [Inject(true)]
    public LivePlayersContainer livePlayersContainer { private get; set; }

    [Inject(true)]
    public MachineClusterContainer machineClusterContainer { private get; set; }

    [Inject(true)]
    public MachineRootContainer machineRootContainer { private get; set; }

    [Inject(true)]
    public RigidbodyDataContainer rigidbodyDataContainer { private get; set; }

    [Inject(true)]
    public InputWrapperContainer inputWrapperContainer { private get; set; }

    [Inject(true)]
    public WeaponsContainer weaponsContainer { private get; set; }

    [Inject(true)]
    public WeaponRaycastContainer weaponRaycastContainer { private get; set; }

    [Inject(true)]
    public PlayerTeamsContainer playerTeamsContainer { private get; set; }

    [Inject(true)]
    public NetworkMachineManager machineManager { private get; set; }

    [Inject(true)]
    public CustomClasses.Simulation.MachinesContainer machinesContainer { private get; set; }

    [Inject(true)]
    public MachineTimeManager machineTimeManager { private get; set; }

    [Inject(true)]
    public RemoteClientHistoryClient remoteClientHistory { private get; set; }

    [Inject(true)]
    public Simulation.MachineRespawner respawner { private get; set; }

    [Inject(true)]
    public MachineSpawnDispatcher machineDispatcher { private get; set; }

    /// <summary>
    /// Inject must be given a MachineDestroyedDependency before Execute; any other type leaves the
    /// field null through the as cast.
    /// </summary>
    public ICommand Inject<T>(T dependency)
    {
        _dependency = dependency as MachineDestroyedDependency;

        return this;
    }

    public void Execute()
    {
        Unregister(_dependency.owner);
    }

    
    void Unregister(int player)
    {
        Console.Log("Start Unregistering machine from " + player);
        respawner.CurePlayerCubes(player);

        // These reads come before the unregister calls below, so the event and the cleanup loop
        // use values from before removal.
        string playerName = playerNamesContainer.GetPlayerName(player);
        int machineId = machinesContainer.GetActiveMachineId(TargetType.Player, player);
        int cachedMachineCount = CustomClasses.Simulation.MachinesContainer.GetMachineCount(TargetType.Player, player);
                
        // The spawned-out event gets the cached name; the name entry is removed a few lines later.
        machineDispatcher.RaisePlayerSpawnedOut(player, 0, playerName);
        inputWrapperContainer.UnregisterInputWrappers(player);
        weaponsContainer.UnregisterWeapons(player);
        weaponRaycastContainer.UnregisterWeaponRaycast(player);
        playerNamesContainer.UnregisterPlayerName(player);
        playerKillsContainer.UnregisterPlayerKills(player);
        playerTeamsContainer.UnregisterPlayerTeam(TargetType.Player, player);
        drivingSeatsContainer.UnregisterDrivingSeat(TargetType.Player, player);
        livePlayersContainer.MarkAsDead(TargetType.Player, player);
        playerModifiersContainer.UnregisterPlayer(player);
        machineTimeManager.UnregisterUpdater(player);
        machinesContainer.UnregisterPlayer(player);

        // Every updater object for this player has the same name, so the loop runs Find once per
        // cached machine. With a count of two it destroys up to two objects and logs a warning for
        // each lookup that finds nothing.
        string updaterName = "MachineUpdater_" + player;
        for(int updaterIndex = 0; updaterIndex < cachedMachineCount; ++updaterIndex)
        {
            GameObject updaterGO = GameObject.Find(updaterName);
            if(updaterGO != null)
            {
                // DestroyImmediate removes the object at once, so the next Find with the same name
                // returns another object or null rather than this one again.
                GameObject.DestroyImmediate(updaterGO);
                Console.LogWarning(string.Format("destroyed {0}. iteration cycle: {1}/{2}", updaterName, updaterIndex+1, cachedMachineCount));
            }
            else
            {
                Console.LogWarning(string.Format("updater {0} not found! iteration cycle: {1}/{2}", updaterName, updaterIndex + 1, cachedMachineCount));
            }
        }
    

        Console.Log("Unregistered machine from " + player);
    }
}
