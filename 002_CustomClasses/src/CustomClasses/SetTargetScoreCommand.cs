/*
 * Command that forwards a received target score to the injected score handler. Inject uses a cast,
 * so any dependency other than a TargetScoreDependency leaves it null.
 */
using Svelto.Command;
using Svelto.IoC;

namespace CustomClasses
{
    sealed class SetTargetScoreCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        public IScoreMessageHandler controller { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as TargetScoreDependency;
            return this;
        }

        public void Execute()
        {
            controller.OnReceiveTargetScore(_dependency.targetScore);
        }

        private TargetScoreDependency _dependency;
    }
}
