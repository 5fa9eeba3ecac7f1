/*
 * Client command that starts the remote alignment effect for a player. Inject must store a
 * PlayerIdDependency before Execute runs, because Execute reads its owner field.
 */
using Simulation;
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    sealed class RemoteAlignmentRectifierClientcommand : ICommand, IInjectableCommand
    {
        [Inject(true)] public RemoteAlignmentRectifierManager remoteAlignmentRectifierManager { private get; set; }
        PlayerIdDependency _dependency;
        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as PlayerIdDependency;
            return this;
        }
        public void Execute()
        {
            remoteAlignmentRectifierManager.StartAlignmentEffect(_dependency.owner);
        }
    }
}
