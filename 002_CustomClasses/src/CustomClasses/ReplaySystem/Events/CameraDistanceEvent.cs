/*
 * Replay event that restores the camera distance index: Play writes the stored index into the
 * injected player's CameraData, and the index is stored in the replay as one byte.
 */
using System.IO;
using DesignByContract;
using Svelto.IoC;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(2)]
    internal class CameraDistanceEvent : ReplayEvent
    {
        [Inject(true)] private IReplayPlayer player {   get; set; }

        private int _distanceIndex;

        public CameraDistanceEvent(int distanceIndex)
        {
            _distanceIndex = distanceIndex;
        }

        public override void Play()
        {
            player.CameraData.distanceIndex = _distanceIndex;
        }

        protected override void Serialize(BinaryWriter writer)
        {
            // Only the low 8 bits are written, so indices must stay within 0 to 255 to survive a
            // round trip.
            writer.Write((byte)_distanceIndex);
        }

        protected override void Deserialize(BinaryReader reader)
        {
            _distanceIndex = reader.ReadByte();
        }
    }
}
