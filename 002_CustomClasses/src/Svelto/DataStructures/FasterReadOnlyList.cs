namespace Svelto.DataStructures
{
    /// <summary>
    /// A read-only view of a FasterList; it follows later changes of the list.
    /// </summary>
    public class FasterReadOnlyList<T>
    {
        readonly FasterList<T> _list;

        public FasterReadOnlyList(FasterList<T> list)
        {
            _list = list;
        }

        public int Count { get { return _list.Count; } }

        public T this[int index] { get { return _list[index]; } }
    }
}
