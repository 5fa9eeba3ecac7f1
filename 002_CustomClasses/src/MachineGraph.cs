using Svelto.DataStructures;

/// <summary>
/// A built machine: its cubes and the cluster that links them.
/// </summary>
internal sealed class MachineGraph
{
	readonly FasterList<InstantiatedCube> _cubes;

	public readonly MachineCluster cluster;

	public MachineGraph(MachineCluster cluster, FasterList<InstantiatedCube> cubes)
	{
		this.cluster = cluster;
		_cubes = cubes;
	}

	public FasterList<InstantiatedCube> GetAllCubes()
	{
		return _cubes;
	}
}
