/*
 * Spawn point with megabot and shield flags, drawn as a yellow editor sphere.
 */
using UnityEngine;

public sealed class SpawningPoint : MonoBehaviour 
{
	public bool megabotSpawnPoint = false;
	public bool isOutsideFusionShield = false;

	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, 5.4f);
	}
}
