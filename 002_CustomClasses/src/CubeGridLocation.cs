/*
 * Holds a cube's grid position plus its machine and player ids, which both default to -1.
 */
using UnityEngine;

internal sealed class CubeGridLocation : MonoBehaviour
{
	public Byte3 gridLocation;

	public int machineId = -1;

	public int playerId = -1;
}
