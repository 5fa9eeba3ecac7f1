using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Converts between machine grid cells and machine-local or world positions. A cell's position is
/// its centre: cell * levelScale + halfCell.
/// </summary>
public static class GridScaleUtility
{
	public static float WorldScale(float gridValue, MachineScale.MachineScaleData data)
	{
		return gridValue * data.levelScale;
	}

	public static float WorldScale(float gridValue, TargetType type)
	{
		return WorldScale(gridValue, MachineScale.Get(type));
	}

	public static Vector3 WorldScale(Vector3 gridValue, MachineScale.MachineScaleData data)
	{
		return gridValue * data.levelScale;
	}

	public static Vector3 WorldScale(Vector3 gridValue, TargetType type)
	{
		return WorldScale(gridValue, MachineScale.Get(type));
	}

	public static Vector3 WorldScale(Byte3 gridValue, TargetType type)
	{
		return WorldScale(new Vector3(gridValue.x, gridValue.y, gridValue.z), type);
	}

	public static float GridToWorldSingle(float gridValue, MachineScale.MachineScaleData data)
	{
		return gridValue * data.levelScale + data.halfCell;
	}

	public static Vector3 GridToWorld(Int3 gridPos, MachineScale.MachineScaleData data)
	{
		return new Vector3(GridToWorldSingle(gridPos.x, data), GridToWorldSingle(gridPos.y, data), GridToWorldSingle(gridPos.z, data));
	}

	public static Vector3 GridToWorld(Byte3 gridPos, MachineScale.MachineScaleData data)
	{
		return GridToWorld(new Int3(gridPos), data);
	}

	public static Vector3 GridToWorld(Byte3 gridPos, TargetType type)
	{
		return GridToWorld(new Int3(gridPos), MachineScale.Get(type));
	}

	/// <summary>
	/// The cell that holds a machine-local position.
	/// </summary>
	public static Int3 WorldToGrid(Vector3 position, MachineScale.MachineScaleData data)
	{
		return new Int3(Mathf.FloorToInt(position.x / data.levelScale), Mathf.FloorToInt(position.y / data.levelScale), Mathf.FloorToInt(position.z / data.levelScale));
	}

	public static Int3 WorldToGrid(Vector3 position, TargetType type)
	{
		return WorldToGrid(position, MachineScale.Get(type));
	}

	public static Vector3 GetCubeWorldPosition(Quaternion rotation, Vector3 position, Int3 gridPos, MachineScale.MachineScaleData data)
	{
		return position + rotation * GridToWorld(gridPos, data);
	}

	public static Vector3 GetCubeWorldPosition(Int3 gridPos, Rigidbody rigidbody, MachineScale.MachineScaleData data)
	{
		Transform transform = rigidbody.transform;
		return GetCubeWorldPosition(transform.rotation, transform.position, gridPos, data);
	}

	public static Vector3 GetCubeWorldPosition(Byte3 gridPos, Rigidbody rigidbody, MachineScale.MachineScaleData data)
	{
		return GetCubeWorldPosition(new Int3(gridPos), rigidbody, data);
	}

	public static Vector3 GetCubeWorldPosition(Byte3 gridPos, Rigidbody rigidbody, TargetType type)
	{
		return GetCubeWorldPosition(new Int3(gridPos), rigidbody, MachineScale.Get(type));
	}

	public static Vector3 GetCubeWorldPosition(Transform root, Byte3 gridPos, MachineScale.MachineScaleData data)
	{
		return GetCubeWorldPosition(root.rotation, root.position, new Int3(gridPos), data);
	}

	/// <summary>
	/// The cells covered by world-space bounds of a cube at the machine's origin.
	/// </summary>
	public static void MinMaxBoundsToGrid(CubeTypeID cubeType, Bounds bounds, MachineScale.MachineScaleData data, out Int3 min, out Int3 max)
	{
		Vector3 inset = Vector3.one * (data.halfCell * 0.5f);
		min = WorldToGrid(bounds.min + inset, data);
		max = WorldToGrid(bounds.max - inset, data);
	}

	/// <summary>
	/// [0] is the lowest and [1] the highest cell centre over all the cubes, machine-local.
	/// </summary>
	public static Vector3[] GetMinAndMaxCubePos(FasterList<InstantiatedCube> cubes, TargetType type)
	{
		MachineScale.MachineScaleData data = MachineScale.Get(type);
		Vector3 min = Vector3.one * float.MaxValue;
		Vector3 max = Vector3.one * float.MinValue;
		for (int i = 0; i < cubes.Count; i++)
		{
			Vector3 position = GridToWorld(cubes[i].gridPos, data);
			for (int axis = 0; axis < 3; axis++)
			{
				min[axis] = Mathf.Min(min[axis], position[axis]);
				max[axis] = Mathf.Max(max[axis], position[axis]);
			}
		}
		return new[] { min, max };
	}
}
