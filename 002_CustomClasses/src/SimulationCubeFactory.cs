/*
 * Builds cubes through the base cube factory. When a used-cubes list has been injected, each
 * requested cube type ID is recorded in it first.
 */
using CustomClasses;
using Svelto.IoC;
using UnityEngine;

internal sealed class SimulationCubeFactory : CubeFactory, ICubeFactory, ISimulationCubeFactory
{
    [Inject(true)] UsedCubesList _usedCubesList { get; set; }

    public GameObject BuildCube(CubeTypeID ID, Vector3 position, Quaternion rotation, TargetType targetType)
    {
        if (_usedCubesList != null)
            _usedCubesList.Add((uint)ID);
        return BuildCube(ID, false, position, rotation, targetType);
    }

    /// <summary>
    /// Hides the base one-argument BuildCube, so the ID is recorded only when the call goes through
    /// this type.
    /// </summary>
    new public GameObject BuildCube(CubeTypeID ID)
    {
        if (_usedCubesList != null)
            _usedCubesList.Add((uint)ID);
        return base.BuildCube(ID, false, false, default(Byte3));
    }
}
