/*
 * Turns a confirmed radar detection into a spot bonus request. Inject stores the dependency, then
 * Execute builds and runs a bonus-request command at once, passing the detecting player id, the
 * local player id, an amount of 1 and the Spot bonus type.
 */
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    internal sealed class SpottingConfirmedClientCommand : ICommand, IInjectableCommand
    {
        [Inject]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Inject]
        public ICommandFactory commandFactory { private get; set; }

        private RadarDetectionConfirmedDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            // The as cast gives null for any other argument type, so Inject must receive a
            // RadarDetectionConfirmedDependency before Execute runs.
            _dependency = dependency as RadarDetectionConfirmedDependency;
            return this;
        }
        public void Execute()
        {
            commandFactory.Build<SendClockCyclesBonusRequestCommand>(new SendClockCyclesBonusRequestCommandDependency(_dependency.detectingPlayerId,
                                                                                                                        playerTeamsContainer.localPlayerId,
                                                                                                                        1,
                                                                                                                        BonusType.Spot))
                                                           .Execute();
        }
    }
}
