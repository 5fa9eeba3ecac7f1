/*
 * Editor-side cube factory built on CubeFactory: static cubes go straight to the base build, while
 * dummy cubes are built and then stripped of marked children and components.
 */
using CustomClasses.Cubes;
using DesignByContract;
using UnityEngine;

internal sealed class EditorCubeFactory : CubeFactory, ICubeFactory, IEditorCubeFactory
{
    public GameObject BuildStaticCube(CubeTypeID ID, Vector3 position, Quaternion rotation, TargetType targetType)
    {
        GameObject gameObject = BuildCube(ID, true, position, rotation, targetType);

        return gameObject;
    }

    public GameObject BuildDummyCube(CubeTypeID ID, bool onGrid)
    {
        // Builds with a default Byte3, then strips the parts that only real cubes should keep.
        GameObject gameObject = base.BuildCube(ID, true, true, default(Byte3));
        DestroyDummyCubeMarkedComponents(gameObject, onGrid);
        return gameObject;
    }

    private void DestroyDummyCubeMarkedComponents(GameObject go, bool onGrid)
    {
        DestroyOnDummyCube[] toDestroys = go.GetComponentsInChildren<DestroyOnDummyCube>(true);

        foreach (DestroyOnDummyCube toDestroy in toDestroys)
        {
            // Off-grid dummies lose every DestroyOnDummyCube child; on-grid ones keep them unless
            // alwaysHide is set.
            if (!onGrid || toDestroy.alwaysHide)
            {
                Object.Destroy(toDestroy.gameObject);
            }
        }

        MonoBehaviour[] monoBehavioursFlagged = go.GetComponentsInChildren<MonoBehaviour>(true);
        foreach (var monoBehaviour in monoBehavioursFlagged)
        {
            if (monoBehaviour is IAlwaysDestroyOnDummyCube)
            {
                // Object.Destroy removes just the flagged component, not its GameObject, and takes
                // effect at the end of the frame.
                Object.Destroy(monoBehaviour);
            }
        }
    }
}
