/*
 * Lets code fetch objects assigned in the inspector by index, by name or by type.
 */
namespace CustomClasses
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class UnityObjectContainer : MonoBehaviour
    {
        #pragma warning disable 0649
        [SerializeField]
        private UnityEngine.Object[] _objects;
        #pragma warning restore 0649

        private Dictionary<string, UnityEngine.Object> _dictionary;

        /// <summary>
        /// Built lazily on the first name lookup; when several objects share a name, the first in
        /// the array is kept. The map is never rebuilt, so later changes to _objects are not seen
        /// by name lookups.
        /// </summary>
        private void InitializeDictionary()
        {
            _dictionary = new Dictionary<string, UnityEngine.Object>();

            foreach (var obj in _objects)
            {
                if (!_dictionary.ContainsKey(obj.name))
                {
                    _dictionary[obj.name] = obj;
                }
            }
        }

        public UnityEngine.Object GetByName(string meshName)
        {
            if (_dictionary == null)
            {
                InitializeDictionary();
            }

            // An unknown name throws KeyNotFoundException from the dictionary indexer.
            return _dictionary[meshName];
        }

        public T GetByName<T>(string meshName) where T : UnityEngine.Object
        {
            // Returns null when the object exists but is not a T.
            return GetByName(meshName) as T;
        }

        public UnityEngine.Object GetByIndex(int index)
        {
            return _objects[index];
        }

        public T GetByIndex<T>(int index) where T : UnityEngine.Object
        {
            return GetByIndex(index) as T;
        }

        public UnityEngine.Object[] GetAll()
        {
            // ToArray returns a new array, so callers cannot change the container's own array
            // through it.
            return _objects.ToArray();
        }

        public IEnumerable<UnityEngine.Object> GetAll(Func<UnityEngine.Object, bool> predicate)
        {
            return _objects.Where(predicate);
        }

        public IEnumerable<UnityEngine.Object> GetAllOfType<T>() where T : UnityEngine.Object
        {
            // Matches the exact runtime type only; subclasses of T are not returned.
            return _objects.Where(x => x.GetType() == typeof(T));
        }
    }
}
