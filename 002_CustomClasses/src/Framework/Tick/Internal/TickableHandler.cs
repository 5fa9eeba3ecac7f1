/*
 * Keeps an insertion-ordered list of distinct tickables. Its count changes only when an add or
 * remove actually happens, so Count always matches the list size; Get reads by index.
 */
using System.Collections.Generic;

namespace Framework.Tick.Internal
{
    internal class TickableHandler<T>
    {
        public int Count
        {
            get
            {
                return _count;
            }
        }

        public void Add(T tickable)
        {
			if (_tickables.Contains(tickable) == true)
			{
				return;
			}

			_tickables.Add(tickable);

			_count++;
        }

        public void Remove(T tickable)
        {
			if (_tickables.Contains(tickable) == false)
			{
				return;
			}

			_tickables.Remove(tickable);

			_count--;
        }

		public T Get(int index)
		{
			return _tickables[index];
		}

		private List<T> _tickables = new List<T>();
        private int _count;
	}
}
