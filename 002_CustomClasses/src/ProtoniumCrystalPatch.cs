/*
 * On Start, the first three BoxColliders on this object become thin bars, one along each of the x,
 * y and z axes, all centred half a unit up. Every further BoxCollider is disabled.
 */
using UnityEngine;

public class ProtoniumCrystalPatch : MonoBehaviour {
    void Start() {
        Debug.Log("Activating protonium patch on crystal cube");
        var colliders = GetComponents<BoxCollider>();
        var count = 0;
        foreach (var c in colliders) {
            // count is incremented inside the test, so within the branch it is 1, 2 or 3 for the
            // first three colliders in GetComponents order.
            if (count++ < 3) {
                Debug.Log("Count: " + count);
                if (count == 1) {
                    c.center = new Vector3(0, 0.5f, 0);
                    c.size = new Vector3(0.196f, 0.996f, 0.196f);
                }
                if (count == 2) {
                    c.center = new Vector3(0, 0.5f, 0);
                    c.size = new Vector3(0.996f, 0.196f, 0.196f);
                }
                if (count == 3) {
                    c.center = new Vector3(0, 0.5f, 0);
                    c.size = new Vector3(0.196f, 0.196f, 0.996f);
                }
            } else {
                c.enabled = false;
            }
        }
    }
}
