/*
 * Holds a rigidbody with its transform and game object, set by Init, and notifies RigidbodyCache
 * when destroyed.
 */
using UnityEngine;

#pragma warning disable CS0649

internal class CachedRB : MonoBehaviour
{
	public Rigidbody RB { get; private set; }

	public Transform T { get; private set; }

	public GameObject GO { get; private set; }

	internal void Init(Rigidbody rb)
	{
		RB = rb;
		T = rb.transform;
		GO = rb.gameObject;
	}

	private void OnDestroy()
	{
		RigidbodyCache.CachedRBDestroyed(this);
	}
}
