using System;

/// <summary>
/// Places and removes the cubes of the robot in the garage editor.
/// </summary>
internal interface IMachineBuilder
{
    event Action<InstantiatedCube> OnPlaceCube;
    event Action<InstantiatedCube> OnDeleteCube;

    void PlaceCubeDirect(Int3 gridPos, CubeFace cubeUpDirection, CubeTypeID cubeId, int cubeRotationAmount);
    void PlaceCubeDirect(Byte3 gridPos, CubeFace cubeUpDirection, CubeTypeID cubeId, int cubeRotationAmount);
    void RemoveCube(InstantiatedCube cube);
    void RemoveAllCubesGarage();
    void RemoveObsoleteCubes(MachineModel model);
}
