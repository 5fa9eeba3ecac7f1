/*
 * On Start, passes this marker to the injected GroundHeightManager so it records this transform's
 * y position.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class GroundHeightMarker : MonoBehaviour
{
    [Inject(true)]
    public GroundHeightManager groundHeight { private get; set; }

    void Start() 
    {
        groundHeight.SetGroundHeight(this);
    }
}
