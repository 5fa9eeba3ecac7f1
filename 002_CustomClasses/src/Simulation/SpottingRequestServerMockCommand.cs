/*
 * Handles a radar detection request by building and running a bonus-request command from the
 * sender id and the detected player id, with an amount of 1 and the Spot bonus type. Inject must
 * run first to store the dependency.
 */
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    internal sealed class SpottingRequestServerMockCommand : ICommand, IInjectableCommand
    {
        [Inject]
        public ICommandFactory commandFactory { private get; set; }

        private RadarDetectionDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            // Any other argument type leaves _dependency null, and Execute reads it without a
            // check.
            _dependency = dependency as RadarDetectionDependency;
            return this;
        }
        public void Execute()
        {
            commandFactory.Build<SendClockCyclesBonusRequestCommand>(new SendClockCyclesBonusRequestCommandDependency(_dependency.senderId, 
                                                                                                                        _dependency.detectedPlayerId, 
                                                                                                                        1,
                                                                                                                        BonusType.Spot))
                                                            .Execute();
        }
    }
}
