/*
 * Exposes near, far and cosine-angle check values and caches its GameObject when Awake runs.
 */
using UnityEngine;

using Framework.ES;

public sealed class CubeChair : MonoBehaviour, IComponent, IDontInject
{
    public float nearDistanceCheck;
    public float farDistanceCheck;
    public float cosineAngleCheck;

    internal GameObject go;

    void Awake()
    {
        go  = gameObject;
    }
}
