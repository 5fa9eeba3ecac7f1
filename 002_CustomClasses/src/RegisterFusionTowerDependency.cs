/*
 * Network payload carrying a fusion tower slot, a position and a rotation. Serialise compresses
 * the position and rotation with the machine-position and machine-rotation schemes, writes three
 * components of each, then writes the slot as one byte. Deserialise reads the same fields back in
 * the same order and decompresses them. The byte-array constructor hands the data straight to the
 * base class.
 */
using NetworkEvents;
using System.IO;
using UnityEngine;

[System.Obsolete("This is not used, you may be looking for GetFusionTowerDependency")]
internal sealed class RegisterFusionTowerDependency : NetworkDependency
{
    public FusionTowerPosition towerPos;
    public Vector3 position;
    public Quaternion rotation;

    public RegisterFusionTowerDependency(byte[] data) : base(data)
    {
    }

    public RegisterFusionTowerDependency(FusionTowerPosition _towerPos, Vector3 _position, Quaternion _rotation)
    {
        position = _position;
        rotation = _rotation;
        towerPos = _towerPos;
    }

    public override byte[] Serialise()
    {
        using (MemoryStream m = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(m))
            {
                // Values are read back as 16-bit integers, so a round trip gives the position and
                // rotation only to the precision of each scheme.
                var p = DataCompressor.CompressVector3(position, DataCompressor.CompressionType.MachinePosition);
                var r = DataCompressor.CompressQuaternion(rotation, DataCompressor.CompressionType.MachineRotation);

                writer.Write(p.x);
                writer.Write(p.y);
                writer.Write(p.z);

                // Only x, y and z of the compressed rotation are written; on reading, the
                // decompressor rebuilds the quaternion from these three.
                writer.Write(r.x);
                writer.Write(r.y);
                writer.Write(r.z);

                // The slot is cast to one byte, so FusionTowerPosition values must stay within 0
                // to 255.
                writer.Write((byte)towerPos);

                return m.ToArray();
            }
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (MemoryStream m = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(m))
            {
                DataCompressor.V3Compressed p;
                p = new DataCompressor.V3Compressed();

                DataCompressor.Q3Compressed r;
                r = new DataCompressor.Q3Compressed();

                // Read as Int16 in the order Serialise wrote them; any change to the field order
                // in one method must be mirrored in the other.
                p.x = reader.ReadInt16();
                p.y = reader.ReadInt16();
                p.z = reader.ReadInt16();

                r.x = reader.ReadInt16();
                r.y = reader.ReadInt16();
                r.z = reader.ReadInt16();

                position = DataCompressor.DecompressVector3(p, DataCompressor.CompressionType.MachinePosition);
                rotation = DataCompressor.DecompressQuaternion(r, DataCompressor.CompressionType.MachineRotation);
                towerPos = (FusionTowerPosition)reader.ReadByte();
            }
        }
    }
}
