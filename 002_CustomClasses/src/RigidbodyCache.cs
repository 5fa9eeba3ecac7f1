/*
 * Attaches a CachedRB component to each rigidbody passed to Cache and indexes it by rigidbody,
 * transform and game object, so TryGet can find it from any of the three. CachedRBDestroyed
 * removes all three entries for a CachedRB, keeping the dictionaries in step.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;

internal static class RigidbodyCache {
    private static Dictionary<Rigidbody, CachedRB> _dict = new();
    private static Dictionary<Transform, CachedRB> _dictTRB = new();
    private static Dictionary<GameObject, CachedRB> _dictGORB = new();

    public static void Cache(Rigidbody rb) {
        // Repeat calls for an already cached rigidbody do nothing, so at most one CachedRB is
        // added through here per rigidbody.
        if (_dict.ContainsKey(rb)) { return; }

        var crb = rb.gameObject.AddComponent<CachedRB>();
        crb.Init(rb);
        _dict.Add(rb, crb);
        _dictTRB.Add(crb.T, crb);
        _dictGORB.Add(crb.GO, crb);

        Console.Log("Added RB to Cache: " + rb.gameObject.name);
    }

    public static bool TryGet(Transform t, out CachedRB rb) {
        if (t == null) {
            rb = null;
            return false;
        }

        _dictTRB.TryGetValue(t, out rb);

        // A missing key leaves rb null, so the result is false.
        return rb != null;
    }

    public static bool TryGet(Rigidbody rb, out CachedRB crb) {
        if (rb == null) {
            crb = null;
            return false;
        }

        _dict.TryGetValue(rb, out crb);

        return crb != null;
    }

    public static bool TryGet(GameObject go, out CachedRB rb) {
        if (go == null) {
            rb = null;
            return false;
        }

        _dictGORB.TryGetValue(go, out rb);

        return rb != null;
    }

    internal static void CachedRBDestroyed(CachedRB rb) {
        _dict.Remove(rb.RB);
        _dictTRB.Remove(rb.T);
        _dictGORB.Remove(rb.GO);
        Console.Log("Removed cached RB: " + rb.gameObject.name);
    }
}
