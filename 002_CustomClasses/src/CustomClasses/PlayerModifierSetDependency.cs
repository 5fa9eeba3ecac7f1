/*
 * Reads a player modifier set message in fixed order: a one-byte player id, a 32-bit modifier id,
 * a reference name with a 16-bit length prefix, then a float value.
 */
using CustomClasses.ReadWrite;

namespace CustomClasses
{
    sealed class PlayerModifierSetDependency : NetworkEvents.NetworkDependency
    {
        public int playerId;
        public int modifierId;
        public string referenceName;
        public float value;
        public PlayerModifierSetDependency(byte[] data) : base(data)
        {
        }

        public override void Deserialise(byte[] data)
        {
            using (var reader = new FastBinaryReader(data))
            {
                playerId = reader.ReadByte();
                modifierId = reader.ReadInt32();
                referenceName = reader.ReadStringUInt16Length();
                value = reader.ReadSingle();
            }
        }
    }
}
