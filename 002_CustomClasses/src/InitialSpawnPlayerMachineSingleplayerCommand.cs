/*
 * Singleplayer variant of the initial spawn. It runs the whole base sequence and then, only when
 * the game state is Simulation, asks the respawner to apply spawn protection at the same spawn
 * point.
 */
using UnityEngine;
using Svelto.IoC;
using Simulation;
using CustomClasses.Simulation.RobotSwitching;
using NetworkEvents;
using Framework.Communication.Dispatcher;


/// <summary>
/// Command that handles spawning of initial machine for the player in SP mode
/// </summary>
internal sealed class InitialSpawnPlayerMachineSingleplayerCommand : InitialSpawnPlayerMachineCommand
{
    [Inject(true)]
    public MachineRespawner respawner
    {
        private get;
        set;
    }
    
    [Inject(true)]
    public MachineSwitchDispatcher switchDispatcher
    {
        private get;
        set;
    }

    public InitialSpawnPlayerMachineSingleplayerCommand(IEventDispatcher eventDispatcher) : base(eventDispatcher) { }

    protected override void StartSwitch()
    {
        // The base call runs first, so the spawn event has already been dispatched when protection
        // is applied.
        base.StartSwitch();

        if (WorldSwitching.GetGameState() == GameState.Simulation)
            respawner.DoSpawnProtection(_dependency);
    }

}
