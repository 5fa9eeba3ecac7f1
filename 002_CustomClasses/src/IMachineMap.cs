using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cells of one machine by grid position, with events when a cube is added or removed.
/// </summary>
internal interface IMachineMap
{
    event Action<Byte3, MachineCell> OnAddCubeAt;
    event Action<Byte3, MachineCell> OnRemoveCubeAt;

    MachineCell GetCellAt(Byte3 gridPos);
    GameObject GetCubeAt(Byte3 gridPos);
    ICollection<InstantiatedCube> GetAllInstantiatedCubes();
    HashSet<InstantiatedCube> GetRemainingCubes();
    List<MachineCell> GetMainCells();
    void RemoveCube(InstantiatedCube cube);
    void RemoveCellFromMachineMap(Byte3 gridPos);
    Byte3 GridSize();
    void SetGridSize(byte x, byte y, byte z);
}
