using DesignByContract;
using Svelto.DataStructures;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CustomClasses.Utils
{
    /// <summary>
    /// A per-item-type pool of FasterList instances. It uses static state and has no locking, so it
    /// should be used from one thread.
    /// </summary>
    public static class FasterListPool
    {
        private static readonly Dictionary<Type, Queue<object>> _dictionary = new Dictionary<Type, Queue<object>>();

        /// <summary>
        /// Builds a new FasterList instance, or recycles an existing list.
        /// 
        /// IMPORTANT: If the list isn't recycled, it will never be cleared and will always 
        /// have its starting size! Use the CU-recycle method when you're done with the list.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="initialSize"> The list's initial size </param>
        /// <returns></returns>
        public static FasterList<T> BuildOrGetList<T>(int initialSize = -1)
        {
            Type type = typeof(T);
            if (_dictionary.TryGetValue(type, out Queue<object> queue) && queue.Count > 0)
            {
                FasterList<T> list = null;
                // Released lists found in the queue are logged and dropped until a usable one is
                // found or the queue is empty.
                while ((list == null || list.IsReleased()) && queue.Count > 0)
                {
                    list = queue.Dequeue() as FasterList<T>;
                    if (list.IsReleased())
                    {
                        Debug.LogException(new Exception($"Found released list in FasterListPool. This means something has released the list after recycling it. List item type: {type}"));
                    }
                }
                if (list != null && !list.IsReleased())
                {
                    return list;
                }
            }
            // A value below 1 means the default FasterList capacity.
            if (initialSize < 1)
            {
                return new FasterList<T>();
            }

            return new FasterList<T>(initialSize);
        }

        public static void Recycle<T>(FasterList<T> list)
        {
            // Let's be pedantic here and conservative, waste a bit of memory than risk crashes.
            Type type = typeof(T);
            // Reference-type items get a deep clear, so pooled lists do not keep objects alive.
            bool deepClear = type.IsClass || type.IsInterface;
            Recycle<T>(list, deepClear);
        }

        public static void Recycle<T>(FasterList<T> list, bool deepClear)
        {
            Type type = typeof(T);
            // Clearing happens before the duplicate check, so a list recycled twice is still
            // cleared but is queued only once.
            Check.Require(list != null, $"Attempted to recycle null FasterList. List item type: {type}");

            if (list.IsReleased())
            {
                Debug.LogException(new InvalidOperationException("Attempted to recycle a released FasterList. " +
                    $"This is not allowed. List item type: {type}"));
                return;
            }
            if (deepClear)
            {
                list.DeepClear();
            }
            else
            {
                list.Clear();
            }
            if (!_dictionary.TryGetValue(type, out Queue<object> queue))
            {
                queue = new Queue<object>();
                _dictionary[type] = queue;
            }

            // Contains is a linear scan, so recycling cost grows with the pool size for that type.
            if (queue.Contains(list))
            {
                Debug.LogException(new InvalidOperationException("Attempted to recycle a list that was already recycled. " +
                    $"List item type: {type}"));
                return;
            }

            queue.Enqueue(list);
        }
    }
}
