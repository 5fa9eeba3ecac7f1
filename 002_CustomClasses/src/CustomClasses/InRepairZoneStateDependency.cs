/*
 * Decodes a repair-zone state message: a state byte, then, only when the state is InZone, a 24-bit
 * unsigned hps value and a 24-bit zone id.
 */
using CustomClasses.ReadWrite;

namespace CustomClasses
{
    internal sealed class InRepairZoneStateDependency : NetworkEvents.NetworkDependency
    {
        internal InRepairZoneState state { get; private set; }
        internal uint hps { get; private set; }
        internal int zoneId { get; private set; }

        public InRepairZoneStateDependency(byte[] data) : base(data)
        {
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                this.state = (InRepairZoneState)reader.ReadByte();
                if(state == InRepairZoneState.InZone)
                {
                    this.hps = reader.ReadUInt24();
                    this.zoneId = reader.ReadInt24();
                }
                else
                {
                    // Other states carry no further bytes; hps becomes 0 and zoneId -1, so values
                    // from an earlier message do not remain.
                    this.hps = 0;
                    zoneId = -1;
                }
            }
        }
    }
}
