/*
 * Every frame, including in the editor, sets each target's local rotation to Rotation degrees
 * about Axis, overwriting any other rotation.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class RotateTransform : MonoBehaviour
{
    public Vector3 Axis = Vector3.forward;
    public float Rotation = 0;
    public Transform[] TargetTransforms;

    void Update()
    {
        foreach (Transform t in TargetTransforms)
        {
            t.localRotation = Quaternion.AngleAxis(Rotation, Axis);
        }
    }
}
