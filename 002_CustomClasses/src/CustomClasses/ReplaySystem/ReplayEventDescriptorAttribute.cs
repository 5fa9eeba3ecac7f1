using System;

namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// Gives a replay event type its id in replay files.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class ReplayEventDescriptorAttribute : Attribute
    {
        public readonly int eventId;

        public ReplayEventDescriptorAttribute(int eventId)
        {
            this.eventId = eventId;
        }
    }
}
