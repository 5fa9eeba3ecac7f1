using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Lookups over a machine's cubes.
/// </summary>
internal static class MachineUtility
{
	/// <summary>
	/// Null when the cell is empty.
	/// </summary>
	public static InstantiatedCube GetCubeAtGridPosition(Byte3 gridPos, IMachineMap machineMap)
	{
		MachineCell cell = machineMap.GetCellAt(gridPos);
		return cell != null ? cell.info : null;
	}

	/// <summary>
	/// [0] is the lowest and [1] the highest position over all the cube transforms, per axis.
	/// </summary>
	public static Vector3[] GetMinAndMaxCubePos(FasterList<Transform> cubes)
	{
		Vector3 min = Vector3.one * float.MaxValue;
		Vector3 max = Vector3.one * float.MinValue;
		for (int i = 0; i < cubes.Count; i++)
		{
			Vector3 position = cubes[i].position;
			for (int axis = 0; axis < 3; axis++)
			{
				min[axis] = Mathf.Min(min[axis], position[axis]);
				max[axis] = Mathf.Max(max[axis], position[axis]);
			}
		}
		return new[] { min, max };
	}
}
