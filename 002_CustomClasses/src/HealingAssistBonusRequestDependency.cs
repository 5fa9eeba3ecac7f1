/*
 * Network message carrying only the id of the healing player, encoded as a single byte.
 */
using System;
using System.IO;
using CustomClasses.ReadWrite;
using NetworkEvents;

class HealingAssistBonusRequestDependency : NetworkDependency
{
    public int healingPlayerId { get; private set; }

    public HealingAssistBonusRequestDependency (int _healingPlayerId)
    {
        healingPlayerId = _healingPlayerId;
    }

    public HealingAssistBonusRequestDependency(byte[] data) : base(data)
    {
    }
    
    public override byte[] Serialise()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // Convert.ToByte is checked, so an id outside 0 to 255 throws OverflowException
                // rather than wrapping.
                writer.Write(Convert.ToByte(healingPlayerId));
                return stream.ToArray();
            }
        }
    }

    public override void Deserialise(byte[] data)
    {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                // Reads the same single byte back, so the id is always between 0 and 255.
                healingPlayerId = Convert.ToInt32(reader.ReadByte());
            }
    }
}
