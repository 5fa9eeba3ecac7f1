/*
 * Network payload for a completed machine switch: the player id, the machine id and an optional
 * spawn protection end time. The protection constructor turns a duration into an absolute network
 * time. Deserialise reads the machine id as a byte, then the player id as a ushort. A protection
 * boolean, followed by a double only when that boolean is true, is read only when the replay
 * compatibility version is 6400 or later.
 */
using CustomClasses.ReadWrite;
using CustomClasses.ReplaySystem;
using NetworkEvents;
using Simulation;

namespace CustomClasses.Simulation.RobotSwitching
{
    internal sealed class SwitchMachineDependency : NetworkDependency
    {
        public ushort playerId;
        public byte machineId;
        public bool hasSpawnProtection;
        public double spawnProtectionNetworkTime;


        public SwitchMachineDependency(byte[] data) : base(data) { }

        /// <summary>
        /// This constructor leaves spawnProtectionNetworkTime at its default of 0.
        /// </summary>
        public SwitchMachineDependency(ushort _owner, byte _machineId)
        {
            this.playerId = _owner;
            this.machineId = _machineId;
            this.hasSpawnProtection = false;
        }

        public SwitchMachineDependency(ushort _owner, byte _machineId,
            double _protectionTime)
        {
            this.playerId = _owner;
            this.machineId = _machineId;
            // A duration of 3.0 at network time 100.0 stores an end time of 103.0. A duration of 0
            // or any negative value, such as -1, gives no protection.
            this.hasSpawnProtection = _protectionTime > double.Epsilon;
            if (this.hasSpawnProtection)
            {
                this.spawnProtectionNetworkTime = NetworkTime.Time + _protectionTime;
            }
        }

        public override void Deserialise(byte[] data)
        {
            using (var reader = new FastBinaryReader(data))
            {
                machineId = reader.ReadByte();
                playerId = reader.ReadUInt16();
                if (ReplayStatic.CompatibilityGameVersion >= 6400)
                {
                    hasSpawnProtection = reader.ReadBoolean();
                    if (hasSpawnProtection)
                    {
                        spawnProtectionNetworkTime = reader.ReadDouble();
                    }
                }
                else
                {
                    // Older payloads carry no protection fields, so none is read.
                    hasSpawnProtection = false;
                }
            }
        }
    }
}
