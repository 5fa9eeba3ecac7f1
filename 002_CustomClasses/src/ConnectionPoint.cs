using UnityEngine;

/// <summary>
/// A face of a cube that another cube can attach to: the face centre and its outward direction,
/// both in the cube's own space and in grid units.
/// </summary>
public struct ConnectionPoint
{
	public Vector3 offset;
	public Vector3 direction;

	public ConnectionPoint(Vector3 direction)
	{
		this.direction = direction;
		offset = direction * 0.5f;
	}
}
