/*
 * Handles a machine-under-repairs message. MachineUnderRepairsDependency reads a machine id and a
 * time from the payload. The command then passes both to
 * MachineSwitchDispatcher.OnLocalMachineUnderRepairs, unless the time is already behind the
 * current network time.
 */
using CustomClasses.ReadWrite;
using NetworkEvents;
using Svelto.Command;
using Svelto.IoC;


namespace CustomClasses.Simulation.RobotSwitching
{
    internal sealed class MachineUnderRepairsClientCommand : ICommand, IInjectableCommand
    {
        MachineUnderRepairsDependency _dependency;

        [Inject]
        internal CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher switchDispatcher { get; private set; }

        public MachineUnderRepairsClientCommand() { }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as MachineUnderRepairsDependency;
            return this;
        }

        public void Execute()
        {
            // Stale data is dropped with a warning. For example, a time of 10.0 against a network
            // time of 10.5 is ignored, while an equal time still passes.
            if (_dependency.time < global::Simulation.NetworkTime.FloatTime)
            {
                Utility.Console.LogWarning($"received machine repair data that was in the past. {_dependency.time} vs {(global::Simulation.NetworkTime.FloatTime)}");
                return;
            }

            switchDispatcher.OnLocalMachineUnderRepairs(_dependency.machineId, _dependency.time);
        }
    }

    internal sealed class MachineUnderRepairsDependency : NetworkDependency
    {
        public int machineId;
        public float time;

        public MachineUnderRepairsDependency(byte[] data) : base(data) { }

        public override void Deserialise(byte[] data)
        {
            using (var reader = new FastBinaryReader(data))
            {
                // The machine id arrives as one byte, so it ranges from 0 to 255. A 4-byte float
                // follows it, and this read order is the wire layout.
                machineId = reader.ReadByte();
                time = reader.ReadSingle();
            }
        }
    }
}
