/*
 * Decodes a repair-zone cooldown message, a double cooldown time followed by a 24-bit zone id,
 * which SetRepairZoneCooldownCommand passes to RepairZoneManager.SetCooldown.
 */
using CustomClasses.ReadWrite;

namespace CustomClasses
{
    internal sealed class RepairZoneCooldownDependency : NetworkEvents.NetworkDependency
    {
        internal double netCooldownTime { get; private set; }
        internal int zoneId { get; private set; }

        public RepairZoneCooldownDependency(byte[] data) : base(data)
        {
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                this.netCooldownTime = reader.ReadDouble();
                this.zoneId = reader.ReadInt24();
            }
        }
    }
}
