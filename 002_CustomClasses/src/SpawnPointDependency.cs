using System.IO;
using CustomClasses.ReadWrite;
using NetworkEvents;
using UnityEngine;

/// <summary>
/// Where and how a machine (re)spawns: position, rotation, owner, spawn protection time, and the
/// velocities a switched machine keeps.
/// </summary>
internal sealed class SpawnPointDependency : NetworkDependency
{
    public Vector3 position;
    public Quaternion rotation;
    public int owner;
    public double spawnProtectionTime;
    public Vector3 velocity;
    public Vector3 angularVelocity;

    public SpawnPointDependency(Vector3 _position, Quaternion _rotation, int _owner, double _spawnProtectionTime)
    {
        position = _position;
        rotation = _rotation;
        owner = _owner;
        spawnProtectionTime = _spawnProtectionTime;
    }

    public SpawnPointDependency(Vector3 _position, Quaternion _rotation, int _owner, Vector3 _velocity, Vector3 _angularVelocity)
    {
        position = _position;
        rotation = _rotation;
        owner = _owner;
        velocity = _velocity;
        angularVelocity = _angularVelocity;
    }

    public SpawnPointDependency(byte[] data) : base(data)
    {
    }

    /// <summary>
    /// Owner byte, position, rotation, protection time, velocity, angular velocity; Deserialise reads
    /// the same order.
    /// </summary>
    public override byte[] Serialise()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                writer.Write((byte)owner);
                Write(writer, position);
                writer.Write(rotation.x);
                writer.Write(rotation.y);
                writer.Write(rotation.z);
                writer.Write(rotation.w);
                writer.Write(spawnProtectionTime);
                Write(writer, velocity);
                Write(writer, angularVelocity);

                return ms.ToArray();
            }
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            owner = reader.ReadByte();
            position = Read(reader);
            rotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            spawnProtectionTime = reader.ReadDouble();
            velocity = Read(reader);
            angularVelocity = Read(reader);
        }
    }

    static void Write(BinaryWriter writer, Vector3 v)
    {
        writer.Write(v.x);
        writer.Write(v.y);
        writer.Write(v.z);
    }

    static Vector3 Read(FastBinaryReader reader)
    {
        return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
    }
}
