using System.Collections.Generic;

namespace Svelto.DataStructures
{
    /// <summary>
    /// A read-only view of a dictionary; it follows later changes of the dictionary.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }
    }
}
