using CustomClasses.ReplaySystem;
using CustomClasses.ReplaySystem.Events;
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// The local player destroys its own robot: the move is recorded for replay, the robot is
    /// marked dead and blown up, listeners are told, and outside replay the server is informed.
    /// </summary>
    internal sealed class OnSelfDestructClientCommand : ICommand
    {
        internal bool playExplosion = true;
        internal bool playCubeDestructionParticles = true;

        [Inject(true)]
        internal ICommandFactory commandFactory { private get; set; }

        [Inject(true)]
        internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(true)]
        internal LivePlayersContainer livePlayersContainer { private get; set; }

        [Inject(true)]
        internal DestructionReporter destructionReporter { private get; set; }

        [Inject(optional = true)]
        internal IReplayRecorder replayRecorder { private get; set; }

        public void Execute()
        {
            int playerId = playerTeamsContainer.localPlayerId;
            if (livePlayersContainer.IsPlayerDead(TargetType.Player, playerId))
                return;

            if (replayRecorder != null && replayRecorder.IsRecording)
                replayRecorder.RecordEvent(new LocalSelfDestructEvent());

            livePlayersContainer.MarkAsDead(TargetType.Player, playerId);

            SelfDestructClientCommand selfDestruct = commandFactory.Build<SelfDestructClientCommand>(playerId);
            selfDestruct.playExplosion = playExplosion;
            selfDestruct.playCubeDestructionParticles = playCubeDestructionParticles;
            selfDestruct.Execute();

            destructionReporter.LocalPlayerSelfDestructed(playerId);

            if (WorldSwitching.GetGameState() != GameState.SimulationReplay)
                commandFactory.Build<SendMachineDestroyedClientCommand>().Execute();
        }
    }
}
