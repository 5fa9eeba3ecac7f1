using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Gives each jet the movement input it answers to: the side of the pilot seat that its thrust
/// direction points to most.
/// </summary>
internal sealed class AutomaticButtonAssignment
{
    public void PopulateCubeControls(Transform drivingSeat, FasterList<Transform> allCubes)
    {
        for (int i = 0; i < allCubes.Count; i++)
        {
            foreach (CubeJet jet in allCubes[i].GetComponentsInChildren<CubeJet>(true))
                jet.FacingDirection = FaceOf(drivingSeat.InverseTransformDirection(jet.transform.forward));
        }
    }

    static CubeFace FaceOf(Vector3 localDirection)
    {
        float x = Mathf.Abs(localDirection.x);
        float y = Mathf.Abs(localDirection.y);
        float z = Mathf.Abs(localDirection.z);

        if (z >= x && z >= y)
            return localDirection.z > 0f ? CubeFace.Front : CubeFace.Back;
        if (x >= y)
            return localDirection.x > 0f ? CubeFace.Right : CubeFace.Left;
        return localDirection.y > 0f ? CubeFace.Up : CubeFace.Down;
    }
}
