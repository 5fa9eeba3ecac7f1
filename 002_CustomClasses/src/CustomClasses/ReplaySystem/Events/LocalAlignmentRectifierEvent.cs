/*
 * Payload-free replay event: serializing writes nothing, deserializing reads nothing and playing
 * it does nothing.
 */
using System.IO;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(4)]
    internal class LocalAlignmentRectifierEvent : ReplayEvent
    {
        public override void Play() { }

        protected override void Deserialize(BinaryReader reader) { }

        protected override void Serialize(BinaryWriter writer) { }
    }
}
