using System.Collections.Generic;
using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Keeps the visible cubes of a team base or fusion tower in step with its health: destroyed
/// cubes are hidden, respawned ones shown again, and damaged ones drawn darker.
/// </summary>
public sealed class ChunkMeshUpdater : MonoBehaviour
{
	const float DAMAGED_SHADE = 0.6f;

	readonly Dictionary<InstantiatedCube, GameObject> _cubeObjects = new Dictionary<InstantiatedCube, GameObject>();

	internal void Init(FasterList<SettingUpCube> cubes)
	{
		for (int i = 0; i < cubes.Count; i++)
			_cubeObjects[cubes[i].instance] = cubes[i].transform.gameObject;
	}

	/// <summary>
	/// Either list may be null.
	/// </summary>
	public void UpdateIndices(FasterList<InstantiatedCube> removedCubes, HashSet<InstantiatedCube> addedCubes)
	{
		if (removedCubes != null)
		{
			for (int i = 0; i < removedCubes.Count; i++)
				SetVisible(removedCubes[i], false);
		}

		if (addedCubes != null)
		{
			foreach (InstantiatedCube cube in addedCubes)
				SetVisible(cube, true);
		}
	}

	/// <summary>
	/// Cubes below full health are tinted; repaired ones get their colour back. Either set may be null.
	/// </summary>
	public void UpdateDamagedIndices(HashSet<InstantiatedCube> damagedCubes, HashSet<InstantiatedCube> repairedCubes)
	{
		if (damagedCubes != null)
		{
			foreach (InstantiatedCube cube in damagedCubes)
				SetTint(cube, cube.health < cube.totalHealth ? Shade(cube.colour) : cube.colour);
		}

		if (repairedCubes != null)
		{
			foreach (InstantiatedCube cube in repairedCubes)
				SetTint(cube, cube.colour);
		}
	}

	static Color Shade(Color colour)
	{
		return new Color(colour.r * DAMAGED_SHADE, colour.g * DAMAGED_SHADE, colour.b * DAMAGED_SHADE, colour.a);
	}

	void SetVisible(InstantiatedCube cube, bool visible)
	{
		GameObject cubeObject;
		if (_cubeObjects.TryGetValue(cube, out cubeObject) && cubeObject != null)
			cubeObject.SetActive(visible);
	}

	void SetTint(InstantiatedCube cube, Color colour)
	{
		GameObject cubeObject;
		if (!_cubeObjects.TryGetValue(cube, out cubeObject) || cubeObject == null)
			return;

		Renderer[] renderers = cubeObject.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].material.SetColor("_Color", colour);
	}
}
