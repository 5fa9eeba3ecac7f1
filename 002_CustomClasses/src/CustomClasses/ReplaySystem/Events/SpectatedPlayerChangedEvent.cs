/*
 * Replay event that records which player is being spectated. Play does nothing, so
 * spectatedPlayerId matters only to code that reads it. It is stored as one byte, so ids must be 0
 * to 255.
 */
using System.IO;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(7)]
    internal class SpectatedPlayerChangedEvent : ReplayEvent
    {
        internal int spectatedPlayerId;

        public SpectatedPlayerChangedEvent(int spectatedPlayerId)
        {
            this.spectatedPlayerId = spectatedPlayerId;
        }

        public override void Play() { }

        protected override void Deserialize(BinaryReader reader)
        {
            spectatedPlayerId = reader.ReadByte();
        }

        protected override void Serialize(BinaryWriter writer)
        {
            writer.Write((byte)spectatedPlayerId);
        }
    }
}
