/*
 * Replay event holding one flag, which the constructor takes as isActive and stores as isEnabled.
 * The flag is stored as one boolean byte, and its Play does nothing.
 */
using System.IO;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(10)]
    internal class WalkerLegStateChangedEvent : ReplayEvent
    {
        public bool isEnabled;


        public WalkerLegStateChangedEvent(bool isActive)
        {
            isEnabled = isActive;
        }

        public override void Play() { }

        protected override void Deserialize(BinaryReader reader)
        {
            isEnabled = reader.ReadBoolean();
        }

        protected override void Serialize(BinaryWriter writer)
        {
            writer.Write(isEnabled);
        }
    }
}
