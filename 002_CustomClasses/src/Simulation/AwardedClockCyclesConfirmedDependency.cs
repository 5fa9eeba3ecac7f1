using System;
using System.IO;
using CustomClasses.ReadWrite;

namespace Simulation
{
    internal sealed class AwardedClockCyclesConfirmedDependency : NetworkEvents.NetworkDependency
    {
        public int awardedPlayerId { get; private set; }
        public float currentClockCycles { get; private set; }

        public AwardedClockCyclesConfirmedDependency(int _awardedPlayerId, float _currentClockCycles)
        {
            awardedPlayerId = _awardedPlayerId;
            currentClockCycles = _currentClockCycles;
        }

        public AwardedClockCyclesConfirmedDependency(byte[] data)
            : base(data)
        {
        }

        public override byte[] Serialise()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
            {
                binaryWriter.Write(Convert.ToByte(awardedPlayerId));
                binaryWriter.Write(currentClockCycles);
                return memoryStream.ToArray();
            }
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                awardedPlayerId = reader.ReadByte();
                currentClockCycles = reader.ReadSingle();
            }
        }
    }
}
