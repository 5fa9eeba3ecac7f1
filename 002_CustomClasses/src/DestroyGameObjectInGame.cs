/*
 * Destroys the GameObject it sits on as soon as Start runs.
 */
using UnityEngine;

internal class DestroyGameObjectInGame : MonoBehaviour
{
	private void Start()
	{
		Destroy(this.gameObject);
	}
}
