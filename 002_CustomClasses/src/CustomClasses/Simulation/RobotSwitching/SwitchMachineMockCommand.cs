/*
 * Performs the local player's switch request without a server. If the requested machine differs
 * from the active one, it builds a SwitchMachineClientCommand for the local player and runs it at
 * once. Inject must be given a SwitchMachineRequestDependency before Execute runs.
 */
using Svelto.Command;
using Svelto.IoC;

namespace CustomClasses.Simulation.RobotSwitching
{
    internal sealed class SwitchMachineMockCommand : ICommand, IInjectableCommand
    {
        private SwitchMachineRequestDependency _dependency;

        [Inject]
        internal ICommandFactory commandFactory { private get; set; }

        [Inject]
        internal PlayerTeamsContainer teamsContainer { private get; set; }

        [Inject]
        internal MachinesContainer machineContainer { private get; set; }

        public SwitchMachineMockCommand() { }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as SwitchMachineRequestDependency;
            return this;
        }

        public void Execute()
        {
            int currentMachineId = machineContainer.GetActiveMachineId(TargetType.Player, teamsContainer.localPlayerId);
            
            if (currentMachineId == _dependency.machineId)
            {
                return;
            }

            // Passing -1 as the protection time gives a dependency with spawn protection turned
            // off.
            SwitchMachineClientCommand switchMachine = commandFactory.Build<SwitchMachineClientCommand>(new SwitchMachineDependency((ushort)teamsContainer.localPlayerId, _dependency.machineId, -1d));
            switchMachine.Execute();
        }
    }
}
