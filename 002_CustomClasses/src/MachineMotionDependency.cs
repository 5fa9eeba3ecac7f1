using System.IO;
using UnityEngine;

/// <summary>
/// Where a machine's main rigid body is and where it aims, at a time. The serialised form has a
/// fixed size of 82 bytes, so several can follow one another without length prefixes. Each new
/// sample gets the next sequence number, counted from 0 at game start, so receivers can drop
/// samples that arrive out of order.
/// </summary>
internal sealed class MachineMotionDependency
{
    public struct RBState
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    static ushort _nextSequence;

    public ushort sequence;
    public RBState rbState;
    public Vector3 centerOfMass;
    public Vector3 targetPoint;
    public float time;

    public static void OnGameStart()
    {
        _nextSequence = 0;
    }

    public MachineMotionDependency(Rigidbody rb, Vector3 centerOfMass, Vector3 targetPoint, float time)
    {
        sequence = _nextSequence++;
        rbState.position = rb.position;
        rbState.rotation = rb.rotation;
        rbState.velocity = rb.velocity;
        rbState.angularVelocity = rb.angularVelocity;
        this.centerOfMass = centerOfMass;
        this.targetPoint = targetPoint;
        this.time = time;
    }

    public MachineMotionDependency(BinaryReader reader)
    {
        sequence = reader.ReadUInt16();
        rbState.position = ReadVector3(reader);
        rbState.rotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        rbState.velocity = ReadVector3(reader);
        rbState.angularVelocity = ReadVector3(reader);
        centerOfMass = ReadVector3(reader);
        targetPoint = ReadVector3(reader);
        time = reader.ReadSingle();
    }

    public MachineMotionDependency(RBState rbState, Vector3 centerOfMass, Vector3 targetPoint, float time, ushort sequence)
    {
        this.sequence = sequence;
        this.rbState = rbState;
        this.centerOfMass = centerOfMass;
        this.targetPoint = targetPoint;
        this.time = time;
    }

    public byte[] Serialise()
    {
        using (var stream = new MemoryStream(82))
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write(sequence);
            WriteVector3(writer, rbState.position);
            writer.Write(rbState.rotation.x);
            writer.Write(rbState.rotation.y);
            writer.Write(rbState.rotation.z);
            writer.Write(rbState.rotation.w);
            WriteVector3(writer, rbState.velocity);
            WriteVector3(writer, rbState.angularVelocity);
            WriteVector3(writer, centerOfMass);
            WriteVector3(writer, targetPoint);
            writer.Write(time);
            return stream.ToArray();
        }
    }

    static Vector3 ReadVector3(BinaryReader reader)
    {
        return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
    }

    static void WriteVector3(BinaryWriter writer, Vector3 value)
    {
        writer.Write(value.x);
        writer.Write(value.y);
        writer.Write(value.z);
    }
}
