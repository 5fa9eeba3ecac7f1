/*
 * Decodes the power-up definition table from a binary payload into an array of PowerUpDefinition,
 * which PowerUpDatabaseInitClientCommand then registers. The layout is a ushort count, then per
 * record a ushort id, three byte-length-prefixed strings, an audio byte, a same-colour flag, a
 * colour, and optionally a particle colour. Records are read strictly in sequence, so every field
 * must match the writer's order.
 */
using NetworkEvents;
using CustomClasses.ReadWrite;

namespace CustomClasses.PowerUps
{
    internal sealed class PowerUpDatabaseDependency : NetworkDependency
    {
        /// <summary>
        /// One entry per record in wire order; duplicate ids are kept here and rejected later by
        /// PowerUpManager.
        /// </summary>
        internal PowerUpDefinition[] definitions;

        public PowerUpDatabaseDependency(byte[] data) : base(data) { }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                // A count of zero yields an empty array and reads nothing further.
                ushort numDefs = reader.ReadUInt16();
                definitions = new PowerUpDefinition[numDefs];

                for (int i = 0; i < numDefs; i++)
                {
                    // Ids are 16 bits on the wire, so they range from 0 to 65535 despite the uint
                    // type.
                    uint id = reader.ReadUInt16();
                    var definition = new PowerUpDefinition(id);
                    definition.displayName = reader.ReadStringByteLength();
                    definition.powerUpPrefabName = reader.ReadStringByteLength();
                    definition.symbolMeshName = reader.ReadStringByteLength();
                    // One byte, so the audio id is 0 to 255 and always replaces the default 63.
                    definition.audioEventId = reader.ReadByte();
                    // The flag comes before the colour but decides whether a second colour follows
                    // it.
                    bool identicalAuraColor = reader.ReadBoolean();
                    
                    // Alpha is packed into one byte and each RGB channel into two, all with the
                    // MachineRotation scheme, so one colour occupies 7 bytes.
                    definition.color.a = reader.ReadByte().DecompressFloatAsByte(DataCompressor.CompressionType.MachineRotation);
                    definition.color.r = reader.ReadUInt16().DecompressFloatAsUnsigned(DataCompressor.CompressionType.MachineRotation);
                    definition.color.g = reader.ReadUInt16().DecompressFloatAsUnsigned(DataCompressor.CompressionType.MachineRotation);
                    definition.color.b = reader.ReadUInt16().DecompressFloatAsUnsigned(DataCompressor.CompressionType.MachineRotation);

                    if (!identicalAuraColor)
                    {
                        definition.particleColor.a = reader.ReadByte().DecompressFloatAsByte(DataCompressor.CompressionType.MachineRotation);
                        definition.particleColor.r = reader.ReadUInt16().DecompressFloatAsUnsigned(DataCompressor.CompressionType.MachineRotation);
                        definition.particleColor.g = reader.ReadUInt16().DecompressFloatAsUnsigned(DataCompressor.CompressionType.MachineRotation);
                        definition.particleColor.b = reader.ReadUInt16().DecompressFloatAsUnsigned(DataCompressor.CompressionType.MachineRotation);
                    }
                    else
                    {
                        // Color is a struct, so this copies the values and the two colours stay
                        // independent afterwards.
                        definition.particleColor = definition.color;
                    }

                    definitions[i] = definition;
                }
            }
        }
    }
}
