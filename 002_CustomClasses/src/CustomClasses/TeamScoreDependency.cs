/*
 * Network payload carrying a team's score, read by Deserialise in this order: a 24-bit unsigned
 * score, a one-byte team id, then a 16-bit message id.
 */
using CustomClasses.ReadWrite;

namespace CustomClasses
{
    internal sealed class TeamScoreDependency : NetworkEvents.NetworkDependency
    {
        internal int teamId;
        internal uint score;
        internal ushort msgId;

        public TeamScoreDependency(byte[] data) : base(data)
        {
        }

        public override void Deserialise(byte[] data)
        {
            using (var reader = new FastBinaryReader(data))
            {
                score = reader.ReadUInt24();
                teamId = reader.ReadByte();
                msgId = reader.ReadUInt16();
            }
        }
    }
}
