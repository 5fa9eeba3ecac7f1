using CustomClasses.ReadWrite;

namespace Simulation
{
    internal sealed class ThreateningTheBaseCommandDependency : NetworkEvents.NetworkDependency
    {
        public bool isThreateningBase;

        public ThreateningTheBaseCommandDependency(bool _isThreateningBase)
        {
            isThreateningBase = _isThreateningBase;
        }

        public ThreateningTheBaseCommandDependency(byte[] data)
            : base(data)
        {
        }

        public override byte[] Serialise()
        {
            return new byte[] { (byte)(isThreateningBase ? 1 : 0) };
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                isThreateningBase = reader.ReadByte() != 0;
            }
        }
    }
}
