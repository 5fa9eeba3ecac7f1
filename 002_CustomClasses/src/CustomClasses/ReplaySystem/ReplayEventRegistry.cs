/*
 * Maps replay event types to numeric ids and back. On first use, GetEventTypes scans the executing
 * assembly for concrete ReplayEvent subclasses carrying ReplayEventDescriptorAttribute. It fills
 * both lookup tables from each attribute's eventId and caches the results in static fields.
 * GetEventId and GetEventFromId trigger that scan if it has not yet run.
 */
using CustomClasses.ReplaySystem.Events;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CustomClasses.ReplaySystem
{
    public static class ReplayEventRegistry
    {
        public static Type[] GetEventTypes()
        {
            if (CustomClasses.ReplaySystem.ReplayEventRegistry._replayEventTypes == null)
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                List<Type> list = new List<Type>();
                CustomClasses.ReplaySystem.ReplayEventRegistry._eventIdDict = new Dictionary<Type, int>();
                CustomClasses.ReplaySystem.ReplayEventRegistry._inverseEventIdDict = new Dictionary<int, Type>();
                foreach (Type type in executingAssembly.GetTypes())
                {
                    // Abstract types and subclasses without the attribute are skipped, so no type
                    // gets an id without the attribute.
                    if (typeof(ReplayEvent).IsAssignableFrom(type) && !type.IsAbstract && Attribute.IsDefined(type, typeof(ReplayEventDescriptorAttribute)))
                    {
                        ReplayEventDescriptorAttribute replayEventDescriptorAttribute = Attribute.GetCustomAttribute(type, typeof(ReplayEventDescriptorAttribute), false) as ReplayEventDescriptorAttribute;
                        list.Add(type);
                        int eventId = replayEventDescriptorAttribute.eventId;
                        Utility.Console.Log(string.Format("      event type {0} - hash: {1} - event id: {2}", type, type.GetHashCode(), eventId));
                        CustomClasses.ReplaySystem.ReplayEventRegistry._eventIdDict[type] = eventId;
                        // If two types share an eventId, the later one in scan order wins in the
                        // inverse map, while both keep that id in the forward map.
                        CustomClasses.ReplaySystem.ReplayEventRegistry._inverseEventIdDict[eventId] = type;
                    }
                }
                CustomClasses.ReplaySystem.ReplayEventRegistry._replayEventTypes = list.ToArray();
            }
            return CustomClasses.ReplaySystem.ReplayEventRegistry._replayEventTypes;
        }

        public static int GetEventId(Type eventType)
        {
            if (CustomClasses.ReplaySystem.ReplayEventRegistry._eventIdDict == null)
            {
                CustomClasses.ReplaySystem.ReplayEventRegistry.GetEventTypes();
            }
            // An unregistered type throws KeyNotFoundException from the dictionary indexer.
            return CustomClasses.ReplaySystem.ReplayEventRegistry._eventIdDict[eventType];
        }

        public static Type GetEventFromId(int id)
        {
            if (CustomClasses.ReplaySystem.ReplayEventRegistry._eventIdDict == null)
            {
                CustomClasses.ReplaySystem.ReplayEventRegistry.GetEventTypes();
            }
            // The null check is on _eventIdDict, but the scan fills both maps together; an unknown
            // id throws KeyNotFoundException.
            return CustomClasses.ReplaySystem.ReplayEventRegistry._inverseEventIdDict[id];
        }

        private static Type[] _replayEventTypes;

        private static Dictionary<Type, int> _eventIdDict;

        private static Dictionary<int, Type> _inverseEventIdDict;
    }
}
