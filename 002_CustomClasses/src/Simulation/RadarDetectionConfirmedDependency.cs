using CustomClasses.ReadWrite;

namespace Simulation
{
    internal sealed class RadarDetectionConfirmedDependency : NetworkEvents.NetworkDependency
    {
        public int detectingPlayerId;

        public RadarDetectionConfirmedDependency(int _detectingPlayerId)
        {
            detectingPlayerId = _detectingPlayerId;
        }

        public RadarDetectionConfirmedDependency(byte[] data)
            : base(data)
        {
        }

        public override byte[] Serialise()
        {
            return new byte[] { (byte)detectingPlayerId };
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                detectingPlayerId = reader.ReadByte();
            }
        }
    }
}
