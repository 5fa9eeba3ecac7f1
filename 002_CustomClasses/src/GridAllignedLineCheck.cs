using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds which cube of a machine a world-space line first passes through, by stepping along the
/// line in the machine's own grid.
/// </summary>
internal static class GridAllignedLineCheck
{
	const float STEPS_PER_CELL = 4f;

	public sealed class GridAlignedCheckDependency
	{
		public Vector3 hitPoint;
		public Rigidbody rigidbody;
		public Vector3 startPosition;
		public Vector3 direction;
		public float radius;
		public IMachineMap machineMap;
		public TargetType targetType;
		public HashSet<Byte3> ignoredCells;
		/// <summary>
		/// Also skips cubes whose unconfirmed damage will destroy them.
		/// </summary>
		public bool skipPendingDestroyed;

		/// <summary>
		/// The line runs from startPosition along direction, past hitPoint by radius.
		/// </summary>
		public void Populate(Vector3 hitPoint, Rigidbody rigidbody, Vector3 startPosition, Vector3 direction, float radius,
			IMachineMap machineMap, TargetType targetType, HashSet<Byte3> ignoredCells = null)
		{
			this.hitPoint = hitPoint;
			this.rigidbody = rigidbody;
			this.startPosition = startPosition;
			this.direction = direction;
			this.radius = radius;
			this.machineMap = machineMap;
			this.targetType = targetType;
			this.ignoredCells = ignoredCells;
			skipPendingDestroyed = false;
		}
	}

	public struct GridAlignedHitResult
	{
		public Byte3 hitGridPos;
	}

	public static bool GetCubeInGridStepLine(GridAlignedCheckDependency dependency, ref GridAlignedHitResult result)
	{
		if (dependency.rigidbody == null || dependency.machineMap == null)
			return false;

		float cellSize = MachineScale.Get(dependency.targetType).levelScale;
		Quaternion toLocal = Quaternion.Inverse(dependency.rigidbody.rotation);
		Vector3 position = toLocal * (dependency.startPosition - dependency.rigidbody.position) / cellSize;
		Vector3 step = toLocal * dependency.direction.normalized / STEPS_PER_CELL;

		float length = (Vector3.Distance(dependency.startPosition, dependency.hitPoint) + dependency.radius) / cellSize;
		int stepCount = Mathf.CeilToInt(length * STEPS_PER_CELL) + 1;
		for (int i = 0; i < stepCount; i++, position += step)
		{
			int x = Mathf.FloorToInt(position.x);
			int y = Mathf.FloorToInt(position.y);
			int z = Mathf.FloorToInt(position.z);
			if (x < 0 || y < 0 || z < 0 || x > byte.MaxValue || y > byte.MaxValue || z > byte.MaxValue)
				continue;

			Byte3 cell = new Byte3((byte)x, (byte)y, (byte)z);
			if (dependency.ignoredCells != null && dependency.ignoredCells.Contains(cell))
				continue;

			MachineCell machineCell = dependency.machineMap.GetCellAt(cell);
			if (machineCell == null || machineCell.info == null || machineCell.info.isDestroyed)
				continue;
			if (dependency.skipPendingDestroyed && machineCell.info.pendingDamage >= machineCell.info.health)
				continue;

			result.hitGridPos = machineCell.info.gridPos;
			return true;
		}

		return false;
	}
}
