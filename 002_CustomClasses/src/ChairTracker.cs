using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

sealed class ChairTracker:IWaitForFrameworkInitialization, IWaitForFrameworkDestruction
{
	int _numberDrivingSeatCubes;

    [Inject(true)]
    IMachineMap machineMap { get; set; }

    [Inject(true)]
    CubeRatingData cubeRating { get; set; }

	public void OnFrameworkInitialized()
	{
        // Subscribe before adding the starting cubes so seats placed after initialisation are also
        // tracked.
        machineMap.OnAddCubeAt += OnAddCube;
        machineMap.OnRemoveCubeAt += OnRemoveCube;

		// Counts the pilot seats already on the machine when the framework starts.
		AddStartingCubes();
	}

	public void OnFrameworkDestroyed()
	{
        machineMap.OnAddCubeAt -= OnAddCube;
        machineMap.OnRemoveCubeAt -= OnRemoveCube;
	}
		
	public Transform GetChair()
	{
		chairs.RemoveAll(item => item == null); //in case we blow up one of the chairs!
		// Looks up whatever cube now sits at the first chair's grid position; null if there is no
		// chair or that cell is empty.
		if (chairs.Count > 0 && machineMap.GetCubeAt(chairs[0].gridPos) != null)
		{
			return machineMap.GetCubeAt(chairs[0].gridPos).transform;
		}
		return null;
	}
	
	/// When using this function you take the responsibility to check if the chair is null. When the cube is blown up, the chair is removed, and the chair must be a slave for you...
	public InstantiatedCube GetInstantiatedChair()
	{
		chairs.RemoveAll(item => item == null); //in case we blow up one of the chairs!
		if (chairs.Count > 0)
		{
			return chairs[0];
		}
		return null;
	}

	public int GetNumberDrivingSeats()
	{
		return _numberDrivingSeatCubes;
	}

	void OnAddCube(Byte3 pos, MachineCell cell)
	{
        OnAddCube(cell.info);
	}
	
	void OnAddCube(InstantiatedCube info)
    {
        CubeTypeID cubeTypeID = info.persistentCubeData.cubeType;

        if (cubeRating.IsPilotSeat(cubeTypeID))
		{
			// The count only changes through these add and remove handlers; pruning the chairs
			// list in the getters leaves it untouched.
			_numberDrivingSeatCubes++;
			chairs.Add(info);
		}	
	}

	void OnRemoveCube(Byte3 pos, MachineCell cell)
    {
        // Seats are matched by the cell's InstantiatedCube, the same object added in OnAddCube.
        CubeTypeID cubeTypeID = cell.info.persistentCubeData.cubeType;

        if (cubeRating.IsPilotSeat(cubeTypeID))
		{
			_numberDrivingSeatCubes--;
			chairs.Remove(cell.info);
		}
	}

	void AddStartingCubes()
	{
        ICollection<InstantiatedCube> allCubes = machineMap.GetAllInstantiatedCubes();

        foreach (InstantiatedCube cube in allCubes)
		{
			OnAddCube(cube);
		}
	}

    readonly List<InstantiatedCube> chairs = new List<InstantiatedCube>();
}
