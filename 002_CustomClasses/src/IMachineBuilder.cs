using System;
using UnityEngine;

/// <summary>
/// Places and removes the cubes of the robot in the garage editor.
/// </summary>
internal interface IMachineBuilder
{
    event Action<InstantiatedCube> OnPlaceCube;
    event Action<InstantiatedCube> OnDeleteCube;

    GameObject TryPlaceCube(Byte3 gridPos, Byte3 adjacentGridPos, CubeFace cubeUpDirection, CubeTypeID cubeId, int cubeRotationAmount, CubeCaster cubeCaster);
    void PlaceCubeDirect(Int3 gridPos, CubeFace cubeUpDirection, CubeTypeID cubeId, int cubeRotationAmount);
    void PlaceCubeDirect(Byte3 gridPos, CubeFace cubeUpDirection, CubeTypeID cubeId, int cubeRotationAmount);
    void RemoveCube(InstantiatedCube cube);
    void RemoveAllCubesGarage();
    void RemoveObsoleteCubes(MachineModel model);
}
