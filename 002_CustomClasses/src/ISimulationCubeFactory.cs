/*
 * Extends ICubeFactory with two BuildCube overloads: one takes a position, rotation and target
 * type, the other only the ID.
 */
using UnityEngine;

public interface ISimulationCubeFactory : ICubeFactory
{
    GameObject BuildCube(CubeTypeID ID, Vector3 position, Quaternion rotation, TargetType tagretType);
    GameObject BuildCube(CubeTypeID ID);
}
