/*
 * Reads one double from the payload and stores it, plus 0.0001, as netTime.
 */
using CustomClasses.ReadWrite;

namespace NetworkEvents
{
    internal sealed class SyncNetTimeDependency : NetworkDependency
    {
        public SyncNetTimeDependency(byte[] data)
            : base(data)
        { }

        internal double netTime;

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                var corrected = reader.ReadDouble() + 0.0001;
                netTime = corrected;
            }
        }
    }
}
