using System.Collections.Generic;
using UnityEngine;

internal static class ComponentCacheUtil
{
    public static T GetCachedComponent<T>(this GameObject go, ComponentCache fromCache) where T : Component
    {
        return fromCache.Get<T>(go);
    }
}

/// <summary>
/// Caches one component per GameObject and type pair, found by a plain or a children-inclusive
/// lookup.
/// </summary>
internal sealed class ComponentCache
{
    private Dictionary<long, Component> _dict = new Dictionary<long, Component>();

    private ComponentCacheType _type;

    public int CachedCount
    {
        get {
            return this._dict.Count;
        }
    }

    public ComponentCache(ComponentCacheType type = ComponentCacheType.GetComponentInChildren)
    {
        this._type = type;
    }

    internal T Get<T>(GameObject gameObj) where T : Component
    {
        // One long key mixes the object's and the type's hash codes, so the same pair always maps
        // to the same entry.
        long hash = ((long)gameObj.GetHashCode() << 32) | (uint)typeof(T).GetHashCode();
        Component item;
        if (this._dict.TryGetValue(hash, out item))
        {
            // Unity's overloaded null check is true for a destroyed component, so a destroyed
            // cached entry reads as null.
            if (item == null) {
                this._dict.Remove(hash); //null case here, search again
            } else {
                return item as T;
            }
        }
        switch (_type)
        {
            case ComponentCacheType.GetComponentInChildren:
                // Inactive children are searched too, and the first match is kept.
                var arr = gameObj.GetComponentsInChildren<T>(true);
                if (arr.Length != 0)
                {
                    item = arr[0]; 
                }
                break;
            case ComponentCacheType.GetComponent:
            default:
                item = gameObj.GetComponent<T>();
                break;
        }
        // Misses are not cached, so a later call searches again and can find a component added
        // since.
        if (item == null)
        {
            return null;
        }
        this._dict.Add(hash, item);
        return item as T;
    }
}
