/*
 * Holds inspector-assigned cube, armor set, mesh and collider lists plus two muzzle flash objects,
 * with a lookup that picks a mesh list by index.
 */
using System.Collections.Generic;
using UnityEngine;
using CustomClasses.Common;

namespace CustomClasses
{
    public class CustomCubeList : MonoBehaviour 
    {
        public List<CustomCube> cubes;

        public List<CustomArmorSet> armorCubeSetDefinitions;
        public List<CustomArmorCube> armorCubeDefinitions;

        public List<Mesh> armorSetMeshes;
        public List<Mesh> carbonSetMeshes;
        public List<Mesh> heavySetMeshes;

        public List<Mesh> armorSetColliders;
        public List<Vector3> armorSetColliderRotations;

        // custom muzzle flashes
        public GameObject c6msmgMuzzle;
        public GameObject c6msmgMuzzle_Enemy;

        /// <summary>
        /// Index 0, 1 and 2 select the armor, carbon and heavy mesh lists. Any other index logs a
        /// warning and falls back to the index 0 list, so callers always get a list back.
        /// </summary>
        public List<Mesh> GetMeshSet(int idx)
        {
            switch (idx)
            {
                case 0:
                    return this.armorSetMeshes;
                case 1:
                    return this.carbonSetMeshes;
                case 2:
                    return this.heavySetMeshes;
                default:
                    Debug.LogWarning("Could not find armor mesh set idx" + idx.ToString() + ", returning default idx0 set.");
                    return this.armorSetMeshes;
            }
        }
    }
}
