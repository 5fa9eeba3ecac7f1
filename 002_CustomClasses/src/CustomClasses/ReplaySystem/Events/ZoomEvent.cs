/*
 * Replay event that restores the camera zoom mode: Play copies the stored ZoomType into the
 * injected player's CameraData. The value is stored as one byte, so enum values must fit 0 to 255.
 */
using System.IO;
using Simulation;
using Svelto.IoC;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(3)]
    internal class ZoomEvent : ReplayEvent
    {
        [Inject(true)] private IReplayPlayer player { get; set; }

        private ZoomType _zoomType;

        public ZoomEvent(ZoomType zoom)
        {
            _zoomType = zoom;
        }

        public override void Play()
        {
            player.CameraData.zoomType = _zoomType;
        }

        protected override void Serialize(BinaryWriter writer) { writer.Write((byte)_zoomType); }

        protected override void Deserialize(BinaryReader reader) { _zoomType = (ZoomType)reader.ReadByte(); }
    }
}
