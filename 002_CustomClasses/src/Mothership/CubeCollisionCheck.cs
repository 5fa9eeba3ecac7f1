/*
 * Records collisions between this object and objects on the build-collision or cube-extents
 * layers. Setting checker briefly makes all child bodies dynamic but fully frozen, so physics
 * reports contacts without moving them. Reset then makes the bodies kinematic again after one
 * fixed update.
 */
using UnityEngine;
using System.Collections;

namespace Mothership
{
	public class CubeCollisionCheck : MonoBehaviour
	{
		private MachineCollisionsChecker _checker;

		private Rigidbody[] _bodies;
		private int         _bodiesCount;
		
		internal MachineCollisionsChecker checker
		{
			set
			{
				this._checker = value;
				for (int i = 0; i < this._bodiesCount; i++)
				{
					Rigidbody rigidbody = this._bodies[i];
					rigidbody.isKinematic = false;
					rigidbody.constraints = RigidbodyConstraints.FreezeAll;
				}
				TaskRunner.Instance.Run(this.Reset());
			}
		}

		private void Awake()
		{
			this._bodies = base.GetComponentsInChildren<Rigidbody>(true);
			this._bodiesCount = this._bodies.Length;
		}

		private void OnCollisionEnter(Collision collision)
		{
			GameObject gameObject = collision.collider.gameObject;
			if (gameObject.layer == GameLayers.BUILD_COLLISION || gameObject.layer == GameLayers.CUBE_EXTENTS)
			{
				// The pair is stored in both directions so it can be looked up from either object.
				this.AddCollision(base.gameObject, collision.gameObject);
			}
		}

		private void AddCollision(GameObject go, GameObject other)
		{
			this._checker.Add(go, other);
			this._checker.Add(other, go);
		}

		private IEnumerator Reset()
		{
			yield return WaitCache.WaitForFixedUpdate;
			for (int i = 0; i < this._bodiesCount; i++)
			{
				Rigidbody rigidbody = this._bodies[i];
				// A body may have been destroyed during the wait.
				if (rigidbody != null)
				{
					rigidbody.isKinematic = true;
				}
			}
			
			yield break;
		}
	}
}
