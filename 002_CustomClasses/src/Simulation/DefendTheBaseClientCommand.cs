/*
 * Switches the base-defence bonus manager between entering and leaving the threatening area, based
 * on the flag in the injected dependency.
 */
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    internal sealed class DefendTheBaseClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        internal DefendTheBaseBonusManager defenseBonusStatusManager { get; private set; }

        ThreateningTheBaseCommandDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            // Any dependency that is not a ThreateningTheBaseCommandDependency becomes null, and
            // Execute then throws when it reads the flag.
            _dependency = dependency as ThreateningTheBaseCommandDependency;
            return this;
        }

        public void Execute()
        {
            if (_dependency.isThreateningBase)
            {
                defenseBonusStatusManager.EnteredThreateningBaseArea();
            }
            else
            {
                defenseBonusStatusManager.ExitedThreateningBaseArea();
            }
        }
    }
}
