/*
 * Stands in for the server side of radar detection: it builds a Scout bonus request from the
 * sender and detected player ids in the injected dependency and runs it.
 */
namespace Simulation {
    using Svelto.Command;
    using Svelto.IoC;

    internal sealed class RadarDetectionServerMockCommand : ICommand, IInjectableCommand
    {
        private RadarDetectionDependency _dependency;

        [Inject(true)]
        public ICommandFactory commandFactory { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = (dependency as RadarDetectionDependency);
            return this;
        }

        public void Execute()
        {
            // Both ids come from the dependency, so Inject must run before Execute.
            SendClockCyclesBonusRequestCommand sendClockCyclesBonusRequestCommand = commandFactory.Build<SendClockCyclesBonusRequestCommand>(new object[] { new SendClockCyclesBonusRequestCommandDependency(_dependency.senderId, _dependency.detectedPlayerId, 1u, BonusType.Scout) });
            sendClockCyclesBonusRequestCommand.Execute();
        }
    }
}
