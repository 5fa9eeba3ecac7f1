/*
 * Carries an award's basic point total as a network event payload, built either from a value or
 * from received bytes through the base constructor. Serialise and Deserialise write and read the
 * same 24-bit unsigned layout, so both ends must agree on it.
 */
using System.IO;

using CustomClasses.ReadWrite;

namespace Simulation
{
    internal class PointsAwardedClientCommandDependency : NetworkEvents.NetworkDependency
    {
        public uint awardedBasicPoints
        {
            get;
            private set;
        }
        
        public PointsAwardedClientCommandDependency(uint _awardedBasicPoints)
        {
            awardedBasicPoints = _awardedBasicPoints;
        }
        
        public PointsAwardedClientCommandDependency(byte[] data): base (data) { }
        
        public override byte[] Serialise()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // The payload is three bytes, so it holds values up to 16,777,215.
                int24Serializer.WriteUInt24(writer, awardedBasicPoints);
                return stream.ToArray();
            }
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                awardedBasicPoints = reader.ReadUInt24();
            }
        }
    }
}
