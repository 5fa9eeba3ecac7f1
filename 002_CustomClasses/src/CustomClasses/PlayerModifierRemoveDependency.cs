/*
 * Reads a player modifier removal message: a one-byte player id, so ids 0 to 255, followed by a
 * reference name with a 16-bit length prefix.
 */
using CustomClasses.ReadWrite;

namespace CustomClasses
{
    sealed class PlayerModifierRemoveDependency : NetworkEvents.NetworkDependency
    {
        public int playerId;
        public string referenceName;
        public PlayerModifierRemoveDependency(byte[] data)
            : base(data)
        {
        }

        public override void Deserialise(byte[] data)
        {
            using (var reader = new FastBinaryReader(data))
            {
                playerId = reader.ReadByte();
                referenceName = reader.ReadStringUInt16Length();
            }
        }
    }
}
