using System.Collections.Generic;
using CustomClasses.ReadWrite;
using NetworkEvents;
using UnityEngine;

/// <summary>
/// Both team bases as sent by the server, indexed by base id: transforms, damage taken so far,
/// protonium health settings and the fusion shield.
/// </summary>
internal sealed class GetTeamBaseDependency : NetworkDependency
{
    private const int NUM_BASES = 2;

    public Vector3[] positions = new Vector3[NUM_BASES];
    public Quaternion[] rotations = new Quaternion[NUM_BASES];
    public Dictionary<Byte3, uint>[] damage = new Dictionary<Byte3, uint>[NUM_BASES];
    public int protoniumCubeHealth;
    public float neutralProtoniumHealthScalar;
    public bool hasFusionShield;
    public float size;

    public GetTeamBaseDependency(byte[] data) : base(data)
    {
    }

    /// <summary>
    /// Per base three Int16 position values and three Int16 rotation values, then the health
    /// settings and shield, then per base a UInt16 count of (cell, damage) entries.
    /// </summary>
    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            for (int i = 0; i < NUM_BASES; i++)
            {
                DataCompressor.V3Compressed positionComp;
                positionComp.x = reader.ReadInt16();
                positionComp.y = reader.ReadInt16();
                positionComp.z = reader.ReadInt16();
                positions[i] = DataCompressor.DecompressVector3(positionComp, DataCompressor.CompressionType.MachinePosition);

                DataCompressor.Q3Compressed rotationComp;
                rotationComp.x = reader.ReadInt16();
                rotationComp.y = reader.ReadInt16();
                rotationComp.z = reader.ReadInt16();
                rotations[i] = DataCompressor.DecompressQuaternion(rotationComp, DataCompressor.CompressionType.MachineRotation);
            }

            protoniumCubeHealth = reader.ReadInt32();
            neutralProtoniumHealthScalar = reader.ReadSingle();
            hasFusionShield = reader.ReadBoolean();
            size = reader.ReadSingle();

            for (int i = 0; i < NUM_BASES; i++)
            {
                var baseDamage = new Dictionary<Byte3, uint>();
                ushort count = reader.ReadUInt16();
                for (int c = 0; c < count; c++)
                    baseDamage.Add(reader.ReadVectorByte3(), reader.ReadUInt32());
                damage[i] = baseDamage;
            }
        }
    }
}
