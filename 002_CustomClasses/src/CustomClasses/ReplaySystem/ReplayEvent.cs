using System;
using System.IO;
using System.Runtime.CompilerServices;
using CustomClasses.ReplaySystem.Events;

namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// Something recorded at a replay tick and played back at that tick. In a file each event is
    /// its ushort id, its int tick, the int length of its data and the data itself, so an event
    /// that cannot be read is skipped without losing the rest.
    /// </summary>
    internal abstract class ReplayEvent
    {
        public int playTick;

        public int playbackEventId
        {
            get { return ReplayEventRegistry.GetEventId(GetType()); }
        }

        public abstract void Play();

        protected abstract void Serialize(BinaryWriter writer);

        protected abstract void Deserialize(BinaryReader reader);

        public static void SerializeEvent(ReplayEvent ev, BinaryWriter writer)
        {
            byte[] data;
            using (var stream = new MemoryStream())
            {
                using (var eventWriter = new BinaryWriter(stream))
                {
                    ev.Serialize(eventWriter);
                }
                data = stream.ToArray();
            }

            writer.Write((ushort)ev.playbackEventId);
            writer.Write(ev.playTick);
            writer.Write(data.Length);
            writer.Write(data);
        }

        public static ReplayEvent DeserializeEvent(BinaryReader reader, out ReplayEventDeserializeOutcome outcome)
        {
            ushort eventId = reader.ReadUInt16();
            int tick = reader.ReadInt32();
            int length = reader.ReadInt32();
            byte[] data = reader.ReadBytes(length);

            if (length < 0 || data.Length != length)
                throw new CorruptedEventException(string.Format("Replay event {0} data is cut short", eventId));

            Type eventType;
            try
            {
                eventType = ReplayEventRegistry.GetEventFromId(eventId);
            }
            catch (Exception)
            {
                // An event this build does not know is skipped; the rest of the replay still plays.
                outcome = ReplayEventDeserializeOutcome.FailedButCanStillRun;
                return null;
            }

            ReplayEvent ev;
            try
            {
                ev = eventType.GetConstructor(Type.EmptyTypes) != null
                    ? (ReplayEvent)Activator.CreateInstance(eventType)
                    : (ReplayEvent)RuntimeHelpers.GetUninitializedObject(eventType);

                using (var eventReader = new BinaryReader(new MemoryStream(data)))
                {
                    ev.Deserialize(eventReader);
                }
            }
            catch (Exception e)
            {
                Utility.Console.LogError(new CorruptedEventException(string.Format("Could not read replay event {0}", eventType), e));
                outcome = ReplayEventDeserializeOutcome.Failed;
                return null;
            }

            ev.playTick = tick;
            outcome = ReplayEventDeserializeOutcome.OK;
            return ev;
        }
    }
}
