/*
 * Forwards a received switcher status flag to MachineSwitchDispatcher.OnSwitcherStatusChanged.
 * Inject must be given a MachineSwitcherStatusDependency before Execute runs. Any other type
 * leaves _dependency null through the as cast.
 */
using Svelto.Command;
using Svelto.IoC;

namespace CustomClasses.Simulation.RobotSwitching
{
    internal sealed class MachineSwitcherStatusCommand : ICommand, IInjectableCommand
    {
        MachineSwitcherStatusDependency _dependency;

        [Inject]
        internal CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher switchDispatcher { get; private set; }

        public MachineSwitcherStatusCommand() { }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as MachineSwitcherStatusDependency;
            return this;
        }

        public void Execute()
        {
            switchDispatcher.OnSwitcherStatusChanged(_dependency.canSwitch);
        }
    }
}
