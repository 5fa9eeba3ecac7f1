/*
 * Builds a MeshCollider for every MeshRenderer in this object and its children, each on a new
 * sibling GameObject that copies the renderer's parent and transform and sits on colliderLayer.
 * Existing colliders can be destroyed first, and afterwards the component destroys itself, so
 * Execute is meant to run once. It runs from Start unless executeManually is set, in which case
 * another caller must call Execute.
 */
using UnityEngine;

namespace CustomClasses.Maps
{
    /// <summary>
    /// This class gets added by the game and then executed.
    /// It looks for MeshRenderers in the same gameObject and generates a MeshCollider on the layer "CAT_PROPS"
    /// </summary>
    class MeshColliderPatcher : MonoBehaviour, IDontInject
    {
        public bool destroyExistingColliders = true;
        public bool isConvex = false;

        /// <summary>
        /// Every generated collider object is placed on this layer.
        /// </summary>
        public int colliderLayer = 17; // CAT_PROPS

        [Header("Set this to true if for example a prefab loader is used.")]
        public bool executeManually = false;

        internal void Execute()
        {
            if (destroyExistingColliders)
            {
                foreach (Collider collider in GetComponentsInChildren<Collider>())
                {
                    Destroy(collider);
                }
            }

            foreach (MeshRenderer rendererComp in GetComponentsInChildren<MeshRenderer>())
            {
                // A new object rather than a component on the renderer, so
                // destroyExistingColliders never removes these.
                GameObject o = new GameObject(rendererComp.gameObject.name + "_MESH_COLLIDER");
                o.layer = colliderLayer;
                // Same parent and local scale, with world position and rotation copied, so the
                // collider lines up with the renderer.
                o.transform.parent = rendererComp.transform.parent;
                o.transform.position = rendererComp.transform.position;
                o.transform.rotation = rendererComp.transform.rotation;
                o.transform.localScale = rendererComp.transform.localScale;

                MeshFilter meshFilterComp = rendererComp.gameObject.GetComponent<MeshFilter>();
                MeshCollider colliderComp = o.AddComponent<MeshCollider>();
                // Expects a MeshFilter on the renderer's own object and uses its shared mesh.
                colliderComp.sharedMesh = meshFilterComp.sharedMesh;
                colliderComp.convex = isConvex;
            }

            // Removes only this component once the colliders are built.
            Destroy(this);
        }

        public void Start()
        {
            if (!executeManually)
            {
                Execute();
            }
        }
    }
}
