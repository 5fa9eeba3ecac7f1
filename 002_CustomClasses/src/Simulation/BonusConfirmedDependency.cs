/*
 * Carries a bonus confirmation event: a bonus type, a float multiplier and a map of uint keys to
 * uint counts. Serialise writes it with a standard BinaryWriter as one byte for the type, then the
 * float, an int32 entry count, and each key and value as uint32. Deserialise reads the same
 * sequence back with a FastBinaryReader, so the two encodings must agree byte for byte.
 */
using System.Collections.Generic;
using System.IO;
using CustomClasses.ReadWrite;

namespace Simulation
{
    class BonusConfirmedDependency : NetworkEvents.NetworkDependency
    {
        #region Members

        public Dictionary<uint, uint> aggregateCubesCount { get; private set; }
        public BonusType bonusType { get; private set; }

        public float differentiatorMultiplier { get; private set; }
        #endregion

        #region Constructors

        public BonusConfirmedDependency(Dictionary<uint, uint> _aggregateCubesCount, BonusType _bonusType, float _differentiatorMultiplier)
        {
            bonusType = _bonusType;
            aggregateCubesCount = _aggregateCubesCount;
            differentiatorMultiplier = _differentiatorMultiplier;
        }

        /// <summary>
        /// Held in text from a previous serialisation
        /// </summary>
        public BonusConfirmedDependency(byte[] data)
            : base(data) { }

        #endregion

        #region Class Functions

        public override byte[] Serialise()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memoryStream))
                {
                    // Convert.ToByte throws OverflowException if the enum value lies outside 0 to
                    // 255.
                    writer.Write(System.Convert.ToByte(bonusType));
                    writer.Write(differentiatorMultiplier);
                    writer.Write(aggregateCubesCount.Count);
                    // Entries are written in the dictionary's enumeration order; the reader builds
                    // a new dictionary, so nothing depends on that order.
                    foreach (var pair in aggregateCubesCount)
                    {
                        writer.Write(pair.Key);
                        writer.Write(pair.Value);
                    }

                    return memoryStream.ToArray();
                }
            }
        }


        public override void Deserialise(byte[] data)
        {
            // A fresh dictionary replaces any previous contents before reading starts.
            aggregateCubesCount = new Dictionary<uint, uint>();
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                bonusType = (BonusType)System.Convert.ToInt32(reader.ReadByte());
                differentiatorMultiplier = reader.ReadSingle();
                // The bound counts 8 bytes per entry after the 9-byte header: with 41 bytes in
                // total, 32 remain, so a count of up to 4 passes and 5 throws.
                int count = reader.ReadInt32();
                // each entry holds two uint values
                if (count < 0 || count > (data.Length - reader.Offset) / (2 * sizeof(uint)))
                {
                    throw new EndOfStreamException("Bonus cube count exceeds the available data.");
                }
                for(int i = 0; i < count; i++)
                {
                    uint packedUlongs = reader.ReadUInt32();
                    uint value = reader.ReadUInt32();
                    // Dictionary.Add throws ArgumentException on a repeated key, so a duplicate
                    // key in the data stops deserialisation.
                    aggregateCubesCount.Add(packedUlongs, value);
                }
            }
        }


        #endregion
    }
}
