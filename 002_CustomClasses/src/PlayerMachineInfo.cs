/*
 * Measures a machine's extent from grid data and converts it to world-space sizes and offsets for
 * a target type. CalculateMachineSize takes a bounding box over the map's main cells;
 * CalculatePilotSeatToMachineTop widens caller-supplied row bounds over every cube and its
 * occupied bound cells and measures them from the driving seat; CaluclateCOMToMachineTop measures
 * top and bottom rows from a centre of mass.
 */
using System.Collections.Generic;
using Svelto.DataStructures;
using UnityEngine;

sealed class PlayerMachineInfo
{
    //Calculate min, max, width etc of all cubes in a machine
    public void CalculateMachineSize(IMachineMap machineMap, FasterList<InstantiatedCube> cubes, TargetType targetType, out Vector3 machineCenter, out float machineSize, out float machineHeight)
    {
        // Starting min at the largest value and max at the smallest lets the first cell set both;
        // with no main cells they keep these starting values.
        Byte3 min = Byte3.MaxValue;
        Byte3 max = Byte3.MinValue;

        List<MachineCell> mainCells = machineMap.GetMainCells();
        {
            int spawnCubeCount = mainCells.Count;
            for (int index = 0; index < spawnCubeCount; index++)
            {
                MachineCell cube = mainCells[index];

                //Min(All cubes x,y,z)
                min.x = (byte)Mathf.Min(cube.x, min.x);
                max.x = (byte)Mathf.Max(cube.x, max.x);

                min.y = (byte)Mathf.Min(cube.y, min.y);
                max.y = (byte)Mathf.Max(cube.y, max.y);

                min.z = (byte)Mathf.Min(cube.z, min.z);
                max.z = (byte)Mathf.Max(cube.z, max.z);
            }
        }

        Vector3 minGrid = GridScaleUtility.GridToWorld(min, targetType);
        Vector3 maxGrid = GridScaleUtility.GridToWorld(max, targetType);
        Vector3 gridSize = maxGrid - minGrid;
        machineCenter = (GridScaleUtility.GridToWorld(min, targetType) + GridScaleUtility.GridToWorld(max, targetType)) * 0.5f;
        // Width is the larger of the x and z spans, so a footprint spanning 4 in x and 2 in z
        // gives 4.
        machineSize = Mathf.Max(gridSize.x, gridSize.z); //This will be the width of the robot
        machineHeight = gridSize.y;
    }

    /// <summary>
    /// The ref bounds are only ever widened, never reset, so the caller's starting values take part
    /// in the scan; a cube's bound cells can reach past its gridPos.
    /// </summary>
    public void CalculatePilotSeatToMachineTop(InstantiatedCube drivingSeat, FasterList<InstantiatedCube> cubes, TargetType targetType, out float topOffset, out float bottomOffset, out float backOffset, ref int maxCubeY, ref int minCubeY, ref int minCubeZ)
    {
        //Find the min/max cubes
        for (int index = 0; index < cubes.Count; index++)
        {
            InstantiatedCube cube = cubes[index];
            if (cube.gridPos.y > maxCubeY)
            {
                maxCubeY = cube.gridPos.y;
            }

            if (cube.gridPos.y < minCubeY)
            {
                minCubeY = cube.gridPos.y;
            }

            if (cube.gridPos.z < minCubeZ)
            {
                minCubeZ = cube.gridPos.z;
            }

            for (int bndIdx = 0; bndIdx < cube.boundsOccupiedCells.Count; bndIdx++)
            {
                Byte3 cell = cube.boundsOccupiedCells[bndIdx];

                if (cell.y > maxCubeY)
                {
                    maxCubeY = cell.y;
                }

                if (cell.y < minCubeY)
                {
                    minCubeY = cell.y;
                }

                if (cell.z < minCubeZ)
                {
                    minCubeZ = cell.z;
                }
            }
        }

        // Offsets are grid distances from the seat scaled to world units: with maxCubeY 10 and the
        // seat at y 4, topOffset is WorldScale(6).
        topOffset = GridScaleUtility.WorldScale(maxCubeY - drivingSeat.gridPos.y, targetType);
        bottomOffset = GridScaleUtility.WorldScale(drivingSeat.gridPos.y - minCubeY, targetType);
        
        backOffset = GridScaleUtility.WorldScale(drivingSeat.gridPos.z - minCubeZ, targetType);
    }

    public void CaluclateCOMToMachineTop(Vector3 localCOM, float maxCubeY, float minCubeY, TargetType targetType, out float machineCOMTopOffset, out float machineCOMBottomOffset)
    {
        // The grid rows are scaled to world units before localCOM.y is subtracted, so localCOM
        // must already be in world units.
        machineCOMTopOffset = GridScaleUtility.WorldScale(maxCubeY, targetType) - localCOM.y;
        machineCOMBottomOffset = localCOM.y - GridScaleUtility.WorldScale(minCubeY, targetType);
    }
}
