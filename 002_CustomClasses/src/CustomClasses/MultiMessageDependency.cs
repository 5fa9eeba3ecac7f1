using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CustomClasses.ReadWrite;
using UnityEngine;

namespace CustomClasses
{
    /// <summary>
    /// A dependency that allows for multiple events to be packed into one message.
    /// </summary>
    sealed class MultiMessageDependency : NetworkEvents.NetworkDependency
    {
        /// <summary>
        /// List of entries that contain the event ID and the data. Sent with accompanying priority.
        /// </summary>
        internal List<Entry> entries = new List<Entry>();
        
        public MultiMessageDependency()
        {
        }

        public MultiMessageDependency(byte[] data) : base(data)
        {
        }

        /// <summary>
        /// Adds an event to the list of events to be sent.
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="data"></param>
        /// <param name="priority"></param>
        public void Add(NetworkEvents.NetworkEvent eventId, NetworkEvents.NetworkDependency data, int priority)
        {
            // Serialise writes the entry count as one byte, so adds past 255 entries are logged
            // and dropped.
            if (entries.Count >= 255)
            {
                Debug.LogError("Exceeded 255 multi message entries");
                return;
            }
            entries.Add(new Entry(priority, eventId, data.Serialise()));
        }
        
        /// <summary>
        /// Adds an event given the serialised dependency data.
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="serializedDependencyData"></param>
        /// <param name="priority"></param>
        public void Add(NetworkEvents.NetworkEvent eventId, byte[] serializedDependencyData, int priority)
        {
            // Same 255-entry cap as the other overload, because the count is written as a single
            // byte.
            if (entries.Count >= 255)
            {
                Debug.LogError("Exceeded 255 multi message entries");
                return;
            }
            entries.Add(new Entry(priority, eventId, serializedDependencyData));
        }

        public override byte[] Serialise()
        {
            using (var memoryStream = new MemoryStream())
            using (var writer = new BinaryWriter(memoryStream))
            {
                // This count always fits the byte written below, because both Add overloads cap
                // the list at 255.
                var count = entries.Count;
                
                // Write the number of entries
                writer.Write((byte)count);

                for (var i = 0; i < count; i++)
                {
                    var entry = entries[i];

                    // Write the event ID
                    writer.Write((ushort)entry.eventId);
                    
                    // Write the priority
                    writer.Write((short)entry.priority);
                  
                    // Write the length of the data
                    writer.Write((ushort)entry.data.Length);
                    
                    // Write the data
                    writer.Write(entry.data);
                }

                return memoryStream.ToArray();
            }
        }

        public override void Deserialise(byte[] data)
        {
            using (var reader = new FastBinaryReader(data))
            {
                // Read the number of entries
                var entryCount = reader.ReadByte();
                
                for (var i = 0; i < entryCount; i++)
                {
                    // Read the event ID
                    var eventId = (NetworkEvents.NetworkEvent)reader.ReadUInt16();
                    
                    // Read the priority
                    var priority = reader.ReadInt16();

                    //Read length of data
                    var length = reader.ReadUInt16();

                    // The start of this entry's bytes is kept so that a failed read can jump to
                    // the next entry.
                    var originalOffset = reader.Offset;
                    
                    // Read the data
                    byte[] dataRead = null;

                    try
                    {
                        dataRead = reader.ReadBytes(length);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        // Moving past this entry's declared length keeps the following entries
                        // aligned. The failed entry itself is dropped.
                        reader.Offset = originalOffset + length;
                    }
                    
                    if (dataRead != null)
                    {
                        entries.Add(new Entry(priority, eventId, dataRead));
                    }
                }
            }

            //Order by priority, highest value first.
            entries = entries.OrderByDescending(x => x.priority).ToList();
        }
        
        /// <summary>
        /// An entry in the multi message dependency.
        /// </summary>
        internal sealed class Entry
        {
            public int priority;
            public NetworkEvents.NetworkEvent eventId;
            public byte[] data;
            
            /// <summary>
            /// Clamps priority.
            /// </summary>
            /// <param name="priority"></param>
            /// <param name="eventId"></param>
            /// <param name="data"></param>
            public Entry(int priority, NetworkEvents.NetworkEvent eventId, byte[] data)
            {
                // Priority is kept in short range because Serialise writes it as a short. For
                // example, 40000 becomes 32767.
                this.priority = Mathf.Clamp(priority, Int16.MinValue, Int16.MaxValue);
                this.eventId = eventId;
                this.data = data;
            }
        }
    }
}
