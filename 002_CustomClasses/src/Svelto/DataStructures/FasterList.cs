using System;
using System.Collections.Generic;

namespace Svelto.DataStructures
{
    /// <summary>
    /// A List with the extra calls the game makes: unordered removal, a typed ForEach over the
    /// non-null items, and a read-only view.
    /// </summary>
    public class FasterList<T> : List<T>
    {
        public FasterList()
        {
        }

        public FasterList(int initialSize) : base(initialSize)
        {
        }

        public FasterList(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// The items of collection, with room for extraSize more.
        /// </summary>
        public FasterList(IEnumerable<T> collection, int extraSize) : base(collection)
        {
            Capacity = Count + extraSize;
        }

        /// <summary>
        /// The items in a new array of exactly Count length.
        /// </summary>
        public T[] ToArrayFast()
        {
            return ToArray();
        }

        /// <summary>
        /// Removes the item by moving the last item into its place, so the order is not kept.
        /// </summary>
        public bool UnorderredRemove(T item)
        {
            int index = IndexOf(item);
            if (index == -1)
                return false;

            this[index] = this[Count - 1];
            RemoveAt(Count - 1);

            return true;
        }

        public void ForEachNonNull<U>(Action<U> action) where U : class
        {
            foreach (var item in ToArray())
                if (item is U)
                    action(item as U);
        }

        /// <summary>
        /// Clears the items and gives back the storage, so the list keeps nothing alive.
        /// </summary>
        public void DeepClear()
        {
            Clear();
            Capacity = 0;
        }

        /// <summary>
        /// Always false: a FasterList keeps its storage until it is collected.
        /// </summary>
        public bool IsReleased()
        {
            return false;
        }

        public FasterReadOnlyList<T> AsFasterReadOnly()
        {
            return new FasterReadOnlyList<T>(this);
        }
    }
}
