/*
 * Unity component holding inspector-set repair animation timings, which it passes to the injected
 * AutoRepairController through InjectData once its dependencies are injected.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class AutoRepairData : MonoBehaviour, IInitialize
{
    public Material whiteOutMaterial;
    public float scaleUpDuration = 0.25f;
    public float fadeInDuration = 0.25f;
    public float repairAnimationDuration = 1f;

    [Inject(true)]
    internal AutoRepairController autoRepair { private get; set; }
    
    public void OnDependenciesInjected()
    {
        autoRepair.InjectData(repairAnimationDuration, whiteOutMaterial, scaleUpDuration, fadeInDuration);
    }
}
