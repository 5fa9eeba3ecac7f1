/*
 * Sends the owner of a destroyed machine as a four-byte integer. Serialise writes it with
 * BinaryWriter and Deserialise reads it back with ReadInt32, so both ends agree on size and order.
 */
using System.IO;
using UnityEngine;




internal sealed class MachineDestroyedDependency : NetworkEvents.NetworkDependency
{
    public int owner;

    public MachineDestroyedDependency(byte[] data) : base(data)
    {

    }

    public MachineDestroyedDependency(int _owner)
    {
        owner = _owner;
    }

    public override byte[] Serialise()
    {
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write(owner);

            return stream.ToArray();
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (var binaryReader = new CustomClasses.ReadWrite.FastBinaryReader(data))
        {
            owner = binaryReader.ReadInt32();
        }
    }
}
