using System.Collections.Generic;
using CustomClasses.ReplaySystem;
using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Builds a machine from its saved cubes: a game object and an InstantiatedCube per cube, placed
/// in the machine map at its grid cell, and the graph linking cubes in neighbouring cells.
/// </summary>
internal sealed class MachineGraphBuilder
{
	static readonly Int3[] NEIGHBOUR_OFFSETS =
	{
		new Int3(1, 0, 0), new Int3(-1, 0, 0), new Int3(0, 1, 0), new Int3(0, -1, 0), new Int3(0, 0, 1), new Int3(0, 0, -1),
	};

	readonly ISimulationCubeFactory _cubeFactory;
	readonly ICubeCatalog _cubeCatalog;
	readonly CubeRatingData _cubeRating;

	public MachineGraphBuilder(ISimulationCubeFactory cubeFactory, ICubeCatalog cubeCatalog, CubeRatingData cubeRating,
		Dictionary<CubeTypeID, GameObject> cachedCubeTypeGameObjects, IReplayPlayer replayPlayer)
	{
		_cubeFactory = cubeFactory;
		_cubeCatalog = cubeCatalog;
		_cubeRating = cubeRating;
	}

	/// <summary>
	/// Cube types missing from the catalog are logged and left out.
	/// </summary>
	public MachineGraph BuildMachineGraphWithGridLocation(MachineModel.MachineDTO dto, MachineMap machineMap, ref bool hasMegaseat, TargetType targetType, bool isLocalPlayer)
	{
		MachineScale.MachineScaleData scale = MachineScale.Get(targetType);
		FasterList<InstantiatedCube> cubes = new FasterList<InstantiatedCube>();
		List<CubeNodeInstance> nodes = new List<CubeNodeInstance>();
		Dictionary<Byte3, CubeNodeInstance> nodesByCell = new Dictionary<Byte3, CubeNodeInstance>();
		CubeNodeInstance rootNode = null;
		Vector3 min = Vector3.one * float.MaxValue;
		Vector3 max = Vector3.one * float.MinValue;

		for (int i = 0; i < dto.Count; i++)
		{
			CubeData cubeData = dto[i];
			CubeTypeID cubeType = new CubeTypeID(cubeData.iID);
			CubeTypeData typeData = _cubeCatalog.CubeTypeDataOf(cubeType);
			if (typeData == null)
			{
				Utility.Console.LogError(string.Format("[MachineGraphBuilder] Unknown cube type {0}", cubeData.iID));
				continue;
			}

			Vector3 position = GridScaleUtility.GridToWorld(cubeData.gridLocation, scale);
			GameObject cubeObject = _cubeFactory.BuildCube(cubeType, position, CubeData.IndexToQuat(cubeData.rotationIndex), targetType);

			InstantiatedCube cube = new InstantiatedCube(typeData.cubeData, cubeData.gridLocation, cubeData.rotationIndex);
			cube.totalHealth = cube.health = _cubeRating.GetCubeHealth(cubeType);
			cube.maxShields = cube.shields = _cubeRating.GetCubeShields(cubeType);
			cube.hasShield = cube.shields > 0;
			cube.boundsOccupiedCells.Add(cubeData.gridLocation);

			CubeInstance cubeInstance = cubeObject.GetComponent<CubeInstance>();
			if (cubeInstance != null)
			{
				cube.mass = cubeInstance.mass;
				cube.comOffset = cubeInstance.comOffset;
			}

			machineMap.AddCube(cubeObject, cube);
			cubes.Add(cube);

			CubeNodeInstance node = new CubeNodeInstance(cube);
			nodes.Add(node);
			nodesByCell[cubeData.gridLocation] = node;

			if (_cubeRating.IsPilotSeat(cubeType) && rootNode == null)
				rootNode = node;
			if (_cubeRating.IsMegabot(cubeType))
				hasMegaseat = true;

			for (int axis = 0; axis < 3; axis++)
			{
				min[axis] = Mathf.Min(min[axis], position[axis]);
				max[axis] = Mathf.Max(max[axis], position[axis]);
			}
		}

		LinkNeighbours(nodes, nodesByCell);

		if (rootNode == null && nodes.Count > 0)
			rootNode = nodes[0];

		Bounds bounds = new Bounds();
		if (nodes.Count > 0)
			bounds.SetMinMax(min - Vector3.one * scale.halfCell, max + Vector3.one * scale.halfCell);

		return new MachineGraph(new MachineCluster(nodes, rootNode, bounds), cubes);
	}

	static void LinkNeighbours(List<CubeNodeInstance> nodes, Dictionary<Byte3, CubeNodeInstance> nodesByCell)
	{
		for (int i = 0; i < nodes.Count; i++)
		{
			Int3 cell = new Int3(nodes[i].instantiatedCube.gridPos);
			for (int n = 0; n < NEIGHBOUR_OFFSETS.Length; n++)
			{
				Int3 neighbourCell = cell + NEIGHBOUR_OFFSETS[n];
				if (neighbourCell.x < 0 || neighbourCell.y < 0 || neighbourCell.z < 0
					|| neighbourCell.x > byte.MaxValue || neighbourCell.y > byte.MaxValue || neighbourCell.z > byte.MaxValue)
					continue;

				CubeNodeInstance neighbour;
				if (nodesByCell.TryGetValue((Byte3)neighbourCell, out neighbour))
					nodes[i].LinkTo(neighbour);
			}
		}
	}
}
