/*
 * Tracks unsigned per-cube-type counts (owned, left, used, over-sunk), changes them through add,
 * set, use and return calls, and reports refresh completion through callbacks.
 */
using System;
using System.Collections.Generic;

internal interface ICubeInventory
{
    /// <summary>
    /// Setter only: a caller can hand over this callback but can never read it back.
    /// </summary>
    Action RunWhenInventoryLoaded { set; }

    event Action<CubeTypeID, uint> OnCubeCountChanged;

    uint GetCubeTotalOwnedCount(CubeTypeID type);
    uint GetCubeLeftCount(CubeTypeID type);
    uint GetCubeUsedCount(CubeTypeID type);
    uint GetCubesOverSunkCount(CubeTypeID type);

    void ReturnCubesAndRefresh(IEnumerable<InstantiatedCube> cubes, Action onComplete);
    void Refresh(Action onComplete);

    void AddCubes(CubeTypeID type, uint count);
    void SetCubeTotal(CubeTypeID type, uint total);
    void UseCube(CubeTypeID type);
    void UseCubes(CubeTypeID type, uint count);
    void ReturnCube(CubeTypeID type);
    void ClearSunkCubes();

    bool IsCubeOwned(CubeTypeID type);
}
