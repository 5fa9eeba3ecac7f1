/*
 * Network payload for a switch request: exactly one byte, the machine id. Serialise and
 * Deserialise share that one-byte layout. Deserialise reads only data[0], so any extra bytes are
 * ignored and an empty array throws.
 */
using NetworkEvents;

namespace CustomClasses.Simulation.RobotSwitching
{
    internal sealed class SwitchMachineRequestDependency : NetworkDependency
    {
        public byte machineId;

        public SwitchMachineRequestDependency(byte[] data) : base(data) { }

        public SwitchMachineRequestDependency(byte _machineId)
        {
            machineId = _machineId;
        }

        public override byte[] Serialise()
        {
            return new byte[] { machineId };
        }

        public override void Deserialise(byte[] data)
        {
            machineId = data[0];
        }
    }
}
