using System;
using System.Collections.Generic;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Places and removes the cubes of the robot in the garage editor. A placed cube gets a game object
/// at its grid cell and an entry in the machine map, and takes one cube from the inventory; a
/// removed one gives it back. The rotation index is the face pointing up * 4 + the turn about it.
/// </summary>
internal sealed class MachineBuilder : IMachineBuilder
{
	[Inject(true)] internal IMachineMap machineMap { private get; set; }
	[Inject(true)] internal IEditorCubeFactory cubeFactory { private get; set; }
	[Inject(true)] internal ICubeCatalog cubeCatalog { private get; set; }
	[Inject(true)] internal CubeRatingData cubeRating { private get; set; }
	[Inject(true)] internal ICubeInventory cubeInventory { private get; set; }
	[Inject(true)] internal CubeLauncherPermission launcherPermission { private get; set; }

	public event Action<InstantiatedCube> OnPlaceCube = delegate { };
	public event Action<InstantiatedCube> OnDeleteCube = delegate { };

	/// <summary>
	/// Places a cube fired by the cube launcher, on an empty cell of the grid that the caster aims at,
	/// next to a cube of the robot (any cell for the first cube) and if the launcher permits it. Null
	/// when nothing was placed.
	/// </summary>
	public GameObject TryPlaceCube(Byte3 gridPos, Byte3 adjacentGridPos, CubeFace cubeUpDirection, CubeTypeID cubeId, int cubeRotationAmount, CubeCaster cubeCaster)
	{
		if (!cubeCaster.canPlace)
			return null;
		if (machineMap.GetCellAt(gridPos) != null)
			return null;
		if (machineMap.GetAllInstantiatedCubes().Count > 0 && machineMap.GetCellAt(adjacentGridPos) == null)
			return null;
		if (!launcherPermission.CanPlace(cubeId))
			return null;

		return Place(gridPos, cubeUpDirection, cubeId, cubeRotationAmount);
	}

	public void PlaceCubeDirect(Int3 gridPos, CubeFace cubeUpDirection, CubeTypeID cubeId, int cubeRotationAmount)
	{
		Place((Byte3)gridPos, cubeUpDirection, cubeId, cubeRotationAmount);
	}

	public void PlaceCubeDirect(Byte3 gridPos, CubeFace cubeUpDirection, CubeTypeID cubeId, int cubeRotationAmount)
	{
		Place(gridPos, cubeUpDirection, cubeId, cubeRotationAmount);
	}

	public void RemoveCube(InstantiatedCube cube)
	{
		GameObject cubeObject = machineMap.GetCubeAt(cube.gridPos);
		machineMap.RemoveCellFromMachineMap(cube.gridPos);
		if (cubeObject != null)
			UnityEngine.Object.Destroy(cubeObject);

		cubeInventory.ReturnCube(cube.CubeType);
		OnDeleteCube(cube);
	}

	public void RemoveAllCubesGarage()
	{
		foreach (InstantiatedCube cube in new List<InstantiatedCube>(machineMap.GetAllInstantiatedCubes()))
			RemoveCube(cube);
	}

	/// <summary>
	/// Drops from the model the cubes whose type the catalog no longer has.
	/// </summary>
	public void RemoveObsoleteCubes(MachineModel model)
	{
		model.DTO.cubes.RemoveAll(cube => cubeCatalog.CubeTypeDataOf(new CubeTypeID(cube.iID)) == null);
	}

	GameObject Place(Byte3 gridPos, CubeFace cubeUpDirection, CubeTypeID cubeId, int cubeRotationAmount)
	{
		CubeTypeData typeData = cubeCatalog.CubeTypeDataOf(cubeId);
		if (typeData == null)
			return null;

		byte rotationIndex = (byte)((int)cubeUpDirection * 4 + cubeRotationAmount);
		GameObject cubeObject = cubeFactory.BuildStaticCube(cubeId, GridScaleUtility.GridToWorld(gridPos, TargetType.Player), CubeData.IndexToQuat(rotationIndex), TargetType.Player);

		InstantiatedCube cube = new InstantiatedCube(typeData.cubeData, gridPos, rotationIndex);
		cube.totalHealth = cube.health = cubeRating.GetCubeHealth(cubeId);
		cube.maxShields = cube.shields = cubeRating.GetCubeShields(cubeId);
		cube.hasShield = cube.shields > 0;
		cube.boundsOccupiedCells.Add(gridPos);
		cube.mothershipUndoData.cubeUpDirection = cubeUpDirection;
		cube.mothershipUndoData.cubeRotationAmount = cubeRotationAmount;

		((MachineMap)machineMap).AddCube(cubeObject, cube);
		cubeInventory.UseCube(cubeId);
		OnPlaceCube(cube);
		return cubeObject;
	}
}
