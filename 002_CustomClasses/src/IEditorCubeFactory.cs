/*
 * Extends ICubeFactory with builders that return GameObjects for static and dummy cubes by
 * CubeTypeID.
 */
using UnityEngine;

public interface IEditorCubeFactory : ICubeFactory
{
    GameObject BuildStaticCube(CubeTypeID ID, Vector3 position, Quaternion rotation, TargetType tagretType);
    GameObject BuildDummyCube(CubeTypeID ID, bool onGrid);
}
