/*
 * Turns a confirmed radar detection into a Scout bonus request and runs it at once. Inject must
 * come first, because Execute reads the detecting player from the stored dependency and the local
 * player from the injected teams container.
 */
namespace Simulation
{
    using Svelto.Command;
    using Svelto.IoC;

    internal sealed class RadarDetectionConfirmedClientCommand : ICommand, IInjectableCommand
    {
        private RadarDetectionConfirmedDependency _dependency;

        [Inject(true)]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(true)]
        public ICommandFactory commandFactory { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            // A dependency of any other type leaves _dependency null, and Execute would then fail
            // on dereference.
            _dependency = dependency as RadarDetectionConfirmedDependency;
            return this;
        }

        public void Execute()
        {
            // The request is built through the injected factory with a value of 1u and
            // BonusType.Scout.
            SendClockCyclesBonusRequestCommand sendClockCyclesBonusRequestCommand = commandFactory.Build<SendClockCyclesBonusRequestCommand>(new object[] { new SendClockCyclesBonusRequestCommandDependency(_dependency.detectingPlayerId, playerTeamsContainer.localPlayerId, 1u, BonusType.Scout) });
            sendClockCyclesBonusRequestCommand.Execute();
        }
    }
}
