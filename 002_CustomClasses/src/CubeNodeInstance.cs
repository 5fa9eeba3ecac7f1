using System.Collections.Generic;
using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// A cube as a node of its machine's graph, linked to the cubes it is attached to.
/// </summary>
public sealed class CubeNodeInstance
{
	public readonly InstantiatedCube instantiatedCube;
	public MachineCluster cluster;

	readonly FasterList<CubeNodeInstance> _neighbours = new FasterList<CubeNodeInstance>();

	public CubeNodeInstance(InstantiatedCube instantiatedCube)
	{
		this.instantiatedCube = instantiatedCube;
		instantiatedCube.cubeNodeInstance = this;
	}

	public FasterList<CubeNodeInstance> GetNeighbours()
	{
		return _neighbours;
	}

	public void LinkTo(CubeNodeInstance other)
	{
		if (other == this || _neighbours.Contains(other))
			return;

		_neighbours.Add(other);
		other._neighbours.Add(this);
	}

	/// <summary>
	/// Detaches the cube from every neighbour, e.g. when it is destroyed.
	/// </summary>
	public void BreakLinks()
	{
		for (int i = 0; i < _neighbours.Count; i++)
			_neighbours[i]._neighbours.Remove(this);
		_neighbours.Clear();
	}

	/// <summary>
	/// The faces other cubes can attach to, in the cube's own space.
	/// </summary>
	public List<ConnectionPoint> GetAdjacentCubeLocations()
	{
		CubeFaces faces = instantiatedCube.persistentCubeData.selectableFaces;
		List<ConnectionPoint> points = new List<ConnectionPoint>(6);
		if (faces.up) points.Add(new ConnectionPoint(Vector3.up));
		if (faces.down) points.Add(new ConnectionPoint(Vector3.down));
		if (faces.left) points.Add(new ConnectionPoint(Vector3.left));
		if (faces.right) points.Add(new ConnectionPoint(Vector3.right));
		if (faces.back) points.Add(new ConnectionPoint(Vector3.back));
		if (faces.front) points.Add(new ConnectionPoint(Vector3.forward));
		return points;
	}
}
