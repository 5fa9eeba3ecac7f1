/*
 * Replay event that carries one zoom-toggle flag, stored as a single boolean byte. Its Play does
 * nothing, so the flag has an effect only where other code reads toggleZoom.
 */
using System.IO;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(11)]
    internal class CubeCameraStateChangedEvent : ReplayEvent
    {
        public bool toggleZoom;

        public CubeCameraStateChangedEvent(bool toggleZoom)
        {
            this.toggleZoom = toggleZoom;
        }

        public override void Play() { }

        protected override void Deserialize(BinaryReader reader)
        {
            toggleZoom = reader.ReadBoolean();
        }

        protected override void Serialize(BinaryWriter writer)
        {
            writer.Write(toggleZoom);
        }
    }
}
