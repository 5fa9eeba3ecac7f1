using System.Collections.Generic;
using Svelto.DataStructures;

/// <summary>
/// After a hit, finds the live cubes that the destroyed ones leave cut off from the machine's
/// root cube: they fall off with them.
/// </summary>
internal sealed class DestroyedCubesFinder
{
	readonly FasterList<InstantiatedCube> _separated = new FasterList<InstantiatedCube>();
	readonly HashSet<CubeNodeInstance> _visited = new HashSet<CubeNodeInstance>();
	readonly List<CubeNodeInstance> _component = new List<CubeNodeInstance>();
	readonly Queue<CubeNodeInstance> _queue = new Queue<CubeNodeInstance>();

	/// <summary>
	/// The returned list is reused by the next call.
	/// </summary>
	public FasterList<InstantiatedCube> FindSeperatedCubes(FasterList<InstantiatedCube> destroyedCubes)
	{
		_separated.Clear();
		_visited.Clear();

		for (int i = 0; i < destroyedCubes.Count; i++)
		{
			CubeNodeInstance destroyed = destroyedCubes[i].cubeNodeInstance;
			if (destroyed == null)
				continue;

			FasterList<CubeNodeInstance> neighbours = destroyed.GetNeighbours();
			for (int n = 0; n < neighbours.Count; n++)
			{
				CubeNodeInstance start = neighbours[n];
				if (start.instantiatedCube.isDestroyed || _visited.Contains(start))
					continue;

				if (!CollectComponentReachesRoot(start))
				{
					for (int c = 0; c < _component.Count; c++)
						_separated.Add(_component[c].instantiatedCube);
				}
			}
		}

		return _separated;
	}

	bool CollectComponentReachesRoot(CubeNodeInstance start)
	{
		CubeNodeInstance root = start.cluster != null ? start.cluster.root.node : null;
		bool reachesRoot = false;

		_component.Clear();
		_queue.Enqueue(start);
		_visited.Add(start);
		while (_queue.Count > 0)
		{
			CubeNodeInstance node = _queue.Dequeue();
			_component.Add(node);
			if (node == root)
				reachesRoot = true;

			FasterList<CubeNodeInstance> neighbours = node.GetNeighbours();
			for (int i = 0; i < neighbours.Count; i++)
			{
				CubeNodeInstance next = neighbours[i];
				if (!next.instantiatedCube.isDestroyed && _visited.Add(next))
					_queue.Enqueue(next);
			}
		}

		return reachesRoot;
	}
}
