/*
 * Holds tunable drag-curve settings, and when destroyed clears CacheDTO.robotDragData if it still
 * refers to this instance.
 */
using Services.Local;
using UnityEngine;

public sealed class RobotDragData : MonoBehaviour
{
    public AnimationCurve dragCurve;
    public float dragStartSpeed = 20.0f;
    public float dragCurveSpan = 10.0f;
    public float dragCurveForce = 10000.0f;

    void OnDestroy()
    {
        // The identity check leaves the cache alone when it already points at another instance.
        if (CacheDTO.robotDragData == this)
        {
            CacheDTO.robotDragData = null;
        }
    }
}
