/*
 * Network payload carrying a single flag, canSwitch. Deserialise reads it as the first boolean of
 * the byte array.
 */
using CustomClasses.ReadWrite;
using NetworkEvents;

namespace CustomClasses.Simulation.RobotSwitching
{
    internal sealed class MachineSwitcherStatusDependency : NetworkDependency
    {
        public bool canSwitch;

        public MachineSwitcherStatusDependency(byte[] data) : base(data) { }

        public override void Deserialise(byte[] data)
        {
            using (var reader = new FastBinaryReader(data))
            {
                canSwitch = reader.ReadBoolean();
            }
        }
    }
}
