/*
 * Plain holder of collider flags and a Bounds value, with no behaviour.
 */
using UnityEngine;

internal class CubeColliderInfo
{
	public bool isTrigger;
	public bool isSingularity;
	public bool doNotCluster;
	public bool canNotBeHit;
	public bool noCubeCells;
	public Bounds bounds;
	public bool isSpecial;
}
