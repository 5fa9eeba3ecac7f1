/*
 * Keeps a symmetric-looking record of which machine cubes overlap which others, so a placement
 * glitch can be reported while any overlap remains. When the machine map adds a cube, the cube's
 * CubeCollisionCheck component is pointed back at this checker, and collisions are recorded
 * through Add. When a cube is removed, its own entry is dropped and each partner loses it. A
 * partner left with no collisions gets its colour restored. Both handlers depend on the map
 * subscription made once injection finishes.
 */
using Svelto.IoC;
using System.Collections.Generic;
using UnityEngine;

namespace Mothership
{
    internal sealed class MachineCollisionsChecker : IInitialize
    {
        /// <summary>
        /// Maps each colliding cube to the set of cubes it overlaps; a key exists only while its
        /// set is non-empty.
        /// </summary>
        private Dictionary<GameObject, HashSet<GameObject>> collisions = new Dictionary<GameObject, HashSet<GameObject>>();
		private ComponentCache _cache = new ComponentCache(ComponentCacheType.GetComponent);

		[Inject(true)]
		internal IMachineMap machineMap { private get; set; }

		[Inject(true)]
		internal MachineColorUpdater colorUpdater { private get; set; }

        /// <summary>
        /// machineMap is only assigned by injection, so subscribing must wait until this callback.
        /// </summary>
        public void OnDependenciesInjected()
        {
			machineMap.OnAddCubeAt += HandleOnAddCubeAt;
			machineMap.OnRemoveCubeAt += HandleOnRemoveCubeAt;
        }


		private void HandleOnRemoveCubeAt(Byte3 arg1, MachineCell cell)
		{
			GameObject machineCube = cell.gameObject;
			Remove(machineCube);
		}

		private void HandleOnAddCubeAt(Byte3 arg1, MachineCell cell)
		{
			GameObject machineCube = cell.gameObject;
			// The component is fetched through the cache and given a reference to this checker.
			_cache.Get<CubeCollisionCheck>(machineCube).checker = this;
		}
        
        /// <summary>
        /// Only the first collision for an item recolours it; later ones just join the set, and a
        /// repeated partner is ignored by the HashSet.
        /// </summary>
        public void Add(GameObject item, GameObject collidingWith)
        {
            // Need to set colors here
            if (!collisions.ContainsKey(item))
            {
                var set = new HashSet<GameObject>();
                set.Add(collidingWith);
                colorUpdater.SetColor(item, false);
                collisions.Add(item, set);
            }
            else
            {
                var list = collisions[item];
                list.Add(collidingWith);
            }
        }

        private void Remove(GameObject go)
        {
			if (collisions.ContainsKey(go))
			{
				var set = collisions[go];
				collisions.Remove(go);
				// Each partner's own set is looked up and trimmed, so Remove relies on partners
				// having entries of their own.
				foreach (GameObject obj in set)
				{
					var objSet = collisions[obj];
					objSet.Remove(go);
					if (objSet.Count == 0)
					{
						colorUpdater.SetColor(obj, true);
						collisions.Remove(obj);
					}
				}
			}
        }

        public bool isPlacementGlitchDetected()
        {
            return collisions.Count > 0;
        }
    }
}
