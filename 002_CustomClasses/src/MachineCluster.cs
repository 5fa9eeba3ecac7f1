using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The connected cubes of one machine, held together by its root cube (the pilot seat), with the
/// machine's bounds and the machine id it was built as.
/// </summary>
public sealed class MachineCluster
{
	public sealed class Root
	{
		public readonly CubeNodeInstance node;
		/// <summary>
		/// The space the cubes take, in machine units.
		/// </summary>
		public readonly Bounds bounds;

		public Root(CubeNodeInstance node, Bounds bounds)
		{
			this.node = node;
			this.bounds = bounds;
		}
	}

	readonly List<CubeNodeInstance> _nodes;

	public Root root { get; private set; }
	public int machineId { get; private set; }
	public bool isRemote { get; private set; }

	public MachineCluster(List<CubeNodeInstance> nodes, CubeNodeInstance rootNode, Bounds bounds)
	{
		_nodes = nodes;
		root = new Root(rootNode, bounds);
		for (int i = 0; i < nodes.Count; i++)
			nodes[i].cluster = this;
	}

	public void SetMachineId(int id, bool remote)
	{
		machineId = id;
		isRemote = remote;
	}

	/// <summary>
	/// An empty object on the given layer for the machine's colliders to be gathered under.
	/// </summary>
	public Transform CreateGameObjectStructure(int layer, float tolerance)
	{
		GameObject colliders = new GameObject("MachineColliders");
		colliders.layer = layer;
		return colliders.transform;
	}
}
