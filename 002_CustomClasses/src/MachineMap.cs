using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cells of one machine by grid position. A cube fills its main (centre) cell and any other
/// cells its bounds cover; all of them point at the same cube.
/// </summary>
internal sealed class MachineMap : IMachineMap
{
	readonly Dictionary<Byte3, MachineCell> _cells = new Dictionary<Byte3, MachineCell>();
	readonly HashSet<InstantiatedCube> _allCubes = new HashSet<InstantiatedCube>();
	readonly HashSet<InstantiatedCube> _remainingCubes = new HashSet<InstantiatedCube>();
	readonly List<MachineCell> _mainCells = new List<MachineCell>();
	Byte3 _gridSize;

	public event Action<Byte3, MachineCell> OnAddCubeAt;
	public event Action<Byte3, MachineCell> OnRemoveCubeAt;

	public void AddCube(GameObject cubeObject, InstantiatedCube cube)
	{
		MachineCell mainCell = new MachineCell(cubeObject, cube, cube.gridPos, true);
		_cells[cube.gridPos] = mainCell;
		_mainCells.Add(mainCell);

		for (int i = 0; i < cube.boundsOccupiedCells.Count; i++)
		{
			Byte3 cell = cube.boundsOccupiedCells[i];
			if (cell != cube.gridPos)
				_cells[cell] = new MachineCell(cubeObject, cube, cell, false);
		}

		_allCubes.Add(cube);
		_remainingCubes.Add(cube);

		if (OnAddCubeAt != null)
			OnAddCubeAt(cube.gridPos, mainCell);
	}

	/// <summary>
	/// Null for an empty cell.
	/// </summary>
	public MachineCell GetCellAt(Byte3 gridPos)
	{
		MachineCell cell;
		_cells.TryGetValue(gridPos, out cell);
		return cell;
	}

	public GameObject GetCubeAt(Byte3 gridPos)
	{
		MachineCell cell = GetCellAt(gridPos);
		return cell != null ? cell.gameObject : null;
	}

	public ICollection<InstantiatedCube> GetAllInstantiatedCubes()
	{
		return _allCubes;
	}

	/// <summary>
	/// The cubes not yet removed by destruction.
	/// </summary>
	public HashSet<InstantiatedCube> GetRemainingCubes()
	{
		return _remainingCubes;
	}

	public List<MachineCell> GetMainCells()
	{
		return _mainCells;
	}

	/// <summary>
	/// The cube no longer counts as part of the machine; its cells stay, so hits on them still
	/// find it (destroyed).
	/// </summary>
	public void RemoveCube(InstantiatedCube cube)
	{
		_remainingCubes.Remove(cube);
	}

	/// <summary>
	/// A removed cube counts as part of the machine again (it was healed back or respawned).
	/// </summary>
	public void RestoreCube(InstantiatedCube cube)
	{
		if (_allCubes.Contains(cube))
			_remainingCubes.Add(cube);
	}

	/// <summary>
	/// Takes a cube out of the map entirely, with every cell it fills, given its main cell.
	/// </summary>
	public void RemoveCellFromMachineMap(Byte3 gridPos)
	{
		MachineCell cell = GetCellAt(gridPos);
		if (cell == null)
			return;

		InstantiatedCube cube = cell.info;
		_cells.Remove(cube.gridPos);
		for (int i = 0; i < cube.boundsOccupiedCells.Count; i++)
			_cells.Remove(cube.boundsOccupiedCells[i]);

		for (int i = 0; i < _mainCells.Count; i++)
		{
			if (_mainCells[i].info == cube)
			{
				cell = _mainCells[i];
				_mainCells.RemoveAt(i);
				break;
			}
		}

		_allCubes.Remove(cube);
		_remainingCubes.Remove(cube);

		if (OnRemoveCubeAt != null)
			OnRemoveCubeAt(cube.gridPos, cell);
	}

	public Byte3 GridSize()
	{
		return _gridSize;
	}

	public void SetGridSize(byte x, byte y, byte z)
	{
		_gridSize = new Byte3(x, y, z);
	}
}
