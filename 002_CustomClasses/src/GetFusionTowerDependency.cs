/*
 * Decodes a fusion-tower network payload for four towers. First come four position and rotation
 * pairs, each stored as three compressed Int16 values that DataCompressor expands. Next is one
 * team byte per tower, then a flag. When the flag is set, one damage table per tower follows.
 * Deserialise reads every field strictly in payload order, so the writer's layout must match it
 * exactly.
 */
using CustomClasses.ReadWrite;
using UnityEngine;
using System.Collections.Generic;

using NetworkEvents;

internal sealed class GetFusionTowerDependency : NetworkDependency
{
    private const int NUM_TOWERS = 4;

    public Vector3[] positions = new Vector3[NUM_TOWERS];
    public Quaternion[] rotations = new Quaternion[NUM_TOWERS];
    /// <summary>
    /// These entries stay null unless the payload's flag is set. Each table maps a Byte3 key to a
    /// uint amount.
    /// </summary>
    public Dictionary<Byte3, uint>[] damage = new Dictionary<Byte3, uint>[NUM_TOWERS];
    public byte[] teams = new byte[NUM_TOWERS];

    public GetFusionTowerDependency(byte[] data) : base(data)
    {

    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            DataCompressor.V3Compressed positionComp;
            DataCompressor.Q3Compressed rotationComp;

            // Each tower takes 12 bytes: three Int16 values for the position, then three for the
            // rotation. Tower 0 therefore spans bytes 0 to 11 and tower 3 spans bytes 36 to 47.
            positionComp.x = reader.ReadInt16();
            positionComp.y = reader.ReadInt16();
            positionComp.z = reader.ReadInt16();

            positions[0] = DataCompressor.DecompressVector3(positionComp, DataCompressor.CompressionType.MachinePosition);

            rotationComp.x = reader.ReadInt16();
            rotationComp.y = reader.ReadInt16();
            rotationComp.z = reader.ReadInt16();

            rotations[0] = DataCompressor.DecompressQuaternion(rotationComp, DataCompressor.CompressionType.MachineRotation);

            positionComp.x = reader.ReadInt16();
            positionComp.y = reader.ReadInt16();
            positionComp.z = reader.ReadInt16();

            positions[1] = DataCompressor.DecompressVector3(positionComp, DataCompressor.CompressionType.MachinePosition);

            rotationComp.x = reader.ReadInt16();
            rotationComp.y = reader.ReadInt16();
            rotationComp.z = reader.ReadInt16();

            rotations[1] = DataCompressor.DecompressQuaternion(rotationComp, DataCompressor.CompressionType.MachineRotation);

            positionComp.x = reader.ReadInt16();
            positionComp.y = reader.ReadInt16();
            positionComp.z = reader.ReadInt16();

            positions[2] = DataCompressor.DecompressVector3(positionComp, DataCompressor.CompressionType.MachinePosition);

            rotationComp.x = reader.ReadInt16();
            rotationComp.y = reader.ReadInt16();
            rotationComp.z = reader.ReadInt16();

            rotations[2] = DataCompressor.DecompressQuaternion(rotationComp, DataCompressor.CompressionType.MachineRotation);

            positionComp.x = reader.ReadInt16();
            positionComp.y = reader.ReadInt16();
            positionComp.z = reader.ReadInt16();

            positions[3] = DataCompressor.DecompressVector3(positionComp, DataCompressor.CompressionType.MachinePosition);

            rotationComp.x = reader.ReadInt16();
            rotationComp.y = reader.ReadInt16();
            rotationComp.z = reader.ReadInt16();

            rotations[3] = DataCompressor.DecompressQuaternion(rotationComp, DataCompressor.CompressionType.MachineRotation);

            // The four team bytes follow the transforms at bytes 48 to 51, one per tower in tower
            // order.
            ReadTeams(reader,ref teams);

            // This flag decides whether damage tables follow. When it is false, nothing more is
            // read and the damage array keeps its previous entries.
            bool isDamageServerPing = reader.ReadBoolean();

            if (isDamageServerPing)
            {
                // An exception while reading, such as from truncated data or a repeated key, is
                // only logged. Towers already read keep their tables, and later towers stay unset.
                try
                {
                    for (int i = 0; i < NUM_TOWERS; ++i)
                    {
                        Dictionary<Byte3, uint> dict = new Dictionary<Byte3, uint>();

                        ReadDamage (reader, ref dict);

                        damage[i] = dict;
                    }
                }
                catch(System.Exception ex)
                {
                    Debug.LogError(ex.Message);
                }
            }
        }
    }

    void ReadTeams(FastBinaryReader reader, ref byte[] dict)
    {
        for (int i = 0; i < NUM_TOWERS; i++)
        {
            dict [i] = reader.ReadByte ();
        }
    }

    void ReadDamage(FastBinaryReader reader, ref Dictionary<Byte3, uint> dict)
    {
        // Each table starts with a UInt16 count, followed by that many entries of a Byte3 key and
        // a UInt32 value. A count of 0 leaves the dictionary empty; a count of 2 reads two pairs.
        ushort damageCount = reader.ReadUInt16 ();

        for (int i = 0; i < damageCount; ++i)
        {
            Byte3 vector = reader.ReadVectorByte3 ();
            uint value = reader.ReadUInt32 ();

            // Add throws on a repeated key, which stops all remaining reads through the catch in
            // Deserialise.
            dict.Add (vector, value);
        }
    }
}
