using CustomClasses.ReadWrite;

namespace Simulation
{
    internal sealed class RadarDetectionDependency : NetworkEvents.NetworkDependency
    {
        public int detectedPlayerId;

        public RadarDetectionDependency(int _detectedPlayerId)
        {
            detectedPlayerId = _detectedPlayerId;
        }

        public RadarDetectionDependency(byte[] data)
            : base(data)
        {
        }

        public override byte[] Serialise()
        {
            return new byte[] { (byte)detectedPlayerId };
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                detectedPlayerId = reader.ReadByte();
            }
        }
    }
}
