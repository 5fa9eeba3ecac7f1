/*
 * Network payload carrying a destroyed-cube count and an id, written with BinaryWriter and read
 * back with FastBinaryReader in the same field order.
 */
using System.IO;
using CustomClasses.ReadWrite;

internal sealed class AwardProtoniumDestroyedCubesRequestDependency : NetworkEvents.NetworkDependency
{
    public int destroyedCubesCount { get; private set; }

    public int id { get; private set; }

    public AwardProtoniumDestroyedCubesRequestDependency(int data)
    {
        destroyedCubesCount = data;
    }

    public AwardProtoniumDestroyedCubesRequestDependency(byte[] data) : base(data){ }

    public void SetDestroyedCubesCount(int count)
    {
        destroyedCubesCount = count;
    }

    public void SetId(int _id)
    {
        id = _id;
    }
    
    public override byte[] Serialise()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                // A four-byte Int32 followed by the one-byte id gives a five-byte payload.
                w.Write(destroyedCubesCount);
                // The id is narrowed to a byte, so Convert.ToByte throws OverflowException outside
                // 0–255, for example for 300.
                w.Write(System.Convert.ToByte(id));
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// Fields must be read in the order Serialise wrote them: the Int32 count first, then the id
    /// byte.
    /// </summary>
    public override void Deserialise(byte[] data)
    {
        using (var r = new FastBinaryReader(data))
        {
            destroyedCubesCount = r.ReadInt32();
            id = System.Convert.ToInt32(r.ReadByte());
        }
    }
}
