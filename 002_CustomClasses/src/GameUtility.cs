using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers shared by the machine code. A machine is a board (the top object) holding the object
/// with the rigidbody (the machine root), which holds the cubes.
/// </summary>
internal static class GameUtility
{
	const float GROUND_CLEARANCE = 0.2f;

	public static GameObject GetMachineBoard(Transform transform)
	{
		return transform.root.gameObject;
	}

	public static GameObject GetMachineRoot(Transform transform)
	{
		Rigidbody rigidbody = GetMachineRigidbody(transform);
		return rigidbody != null ? rigidbody.gameObject : null;
	}

	public static Rigidbody GetMachineRigidbody(Transform transform)
	{
		return transform.GetComponentInParent<Rigidbody>();
	}

	/// <summary>
	/// Including inactive children; null when there is none.
	/// </summary>
	public static T GetComponentInAllChildren<T>(GameObject gameObject) where T : Component
	{
		T[] components = gameObject.GetComponentsInChildren<T>(true);
		return components.Length > 0 ? components[0] : null;
	}

	public static T[] GetComponentsInAllChildren<T>(GameObject gameObject) where T : Component
	{
		return gameObject.GetComponentsInChildren<T>(true);
	}

	/// <summary>
	/// Removes an item in constant time by moving the last item into its place; the order is lost.
	/// </summary>
	public static void UnorderredListRemoveAt<T>(this List<T> list, int index)
	{
		int last = list.Count - 1;
		list[index] = list[last];
		list.RemoveAt(last);
	}

	/// <summary>
	/// The offset from a point to the nearest point on the line through lineStart and lineEnd.
	/// </summary>
	public static Vector3 VectorFromPointToLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
	{
		Vector3 line = lineEnd - lineStart;
		float lengthSquared = Vector3.Dot(line, line);
		if (lengthSquared <= 0f)
			return lineStart - point;

		float along = Vector3.Dot(point - lineStart, line) / lengthSquared;
		return lineStart + line * along - point;
	}

	/// <summary>
	/// Drops the spawn onto the ground below it, tilted to the ground, and moves it so the machine's
	/// centre of mass, not its pivot, lands there. spawnCom overrides the body's own centre of mass.
	/// </summary>
	public static void SetSpawnPosition(PreloadedMachine machine, ref Quaternion rotation, ref Vector3 position, float raycastDistance, Vector3? spawnCom)
	{
		MachineInfo machineInfo = machine.machineInfo;
		Vector3 centerOfMass = rotation * (spawnCom ?? machine.rbData[0].rigidBody.centerOfMass);

		Vector3 castStart = position + Vector3.up * machineInfo.MachineHeight;
		RaycastHit hit;
		if (Physics.Raycast(castStart, Vector3.down, out hit, raycastDistance + machineInfo.MachineHeight, GameLayers.INTERACTIVE_ENVIRONMENT))
		{
			Quaternion hitRotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
			rotation = hitRotation * rotation;
			centerOfMass = hitRotation * centerOfMass;

			float clearance = hit.distance - machineInfo.MachineHeight - machineInfo.MachineCOMBottomOffset;
			position -= (rotation * Vector3.up) * (clearance - GROUND_CLEARANCE);
		}

		position -= centerOfMass;
	}
}
