using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Prepares the cubes of a built machine for drawing: the shared cube materials, and for team
/// bases and fusion towers the updater that hides and tints their cubes as they take damage.
/// </summary>
public static class MachineMesh
{
	public static readonly Material SHARED_MATERIAL = new Material(Shader.Find("Standard"));
	public static readonly Material SHARED_MATERIAL_EDITOR = new Material(Shader.Find("Standard"));

	internal static void BatchCubes(Transform drivingSeat, FasterList<SettingUpCube> cubes, Transform root, TargetType targetType)
	{
		if (targetType != TargetType.TeamBase && targetType != TargetType.FusionTower)
			return;

		Rigidbody rigidbody = root != null ? root.GetComponentInParent<Rigidbody>() : null;
		GameObject owner = rigidbody != null ? rigidbody.gameObject : root.gameObject;
		ChunkMeshUpdater updater = owner.GetComponent<ChunkMeshUpdater>();
		if (updater == null)
			updater = owner.AddComponent<ChunkMeshUpdater>();
		updater.Init(cubes);
	}
}
