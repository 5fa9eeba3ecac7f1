/*
 * Network payload for a clock cycle award request, carrying the player id and the award amount.
 * Serialise writes the id as a single byte followed by the award as a 4-byte float, and
 * Deserialise reads them back in that same order. The two methods must change together. The
 * byte-array constructor passes the raw data to the base class.
 */
using System;
using CustomClasses.ReadWrite;
using System.IO;

namespace Simulation
{
    internal sealed class ClockCyclesRequestDependency : NetworkEvents.NetworkDependency
    {
        public int awardedPlayerId { get; private set; }
        public float awardedClockCycles { get; private set; }

        public ClockCyclesRequestDependency(int _awardedPlayerId, float _awardedClockCycles)
        {
            this.awardedClockCycles = _awardedClockCycles;
            this.awardedPlayerId = _awardedPlayerId;
        }

        public ClockCyclesRequestDependency(byte[] data)
            : base(data)
        {
        }

        public void SetFields(int _awardedPlayerId, float _awardedClockCycles, BonusType _bonusType)
        {
            this.awardedClockCycles = _awardedClockCycles;
            this.awardedPlayerId = _awardedPlayerId;
        }

        public override byte[] Serialise()
        {
            byte[] result;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                    // Convert.ToByte throws OverflowException for ids outside 0 to 255, so player
                    // ids must fit in one byte.
                    binaryWriter.Write(Convert.ToByte(this.awardedPlayerId));
                    binaryWriter.Write(this.awardedClockCycles);
                    // The array is read inside the using blocks, before the writer and stream are
                    // disposed.
                    result = memoryStream.ToArray();
                }
            }
            return result;
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader fastBinaryReader = new FastBinaryReader(data))
            {
                // Reads the one-byte id and widens it back to int, matching the layout written by
                // Serialise.
                this.awardedPlayerId = Convert.ToInt32(fastBinaryReader.ReadByte());
                this.awardedClockCycles = fastBinaryReader.ReadSingle();
            }
        }
    }
}
