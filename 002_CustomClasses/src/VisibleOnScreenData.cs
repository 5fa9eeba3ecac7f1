/*
 * Once its dependencies are injected, hands its inspector-set kinematic info to the shared
 * visibility manager.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class VisibleOnScreenData : MonoBehaviour, IInitialize
{
    public ToggleKinematicInfo kinematicInfo;

    [Inject(true)]
    public VisibleOnScreenManager visiblityManager { private get; set; }

    public void OnDependenciesInjected()
    {
        visiblityManager.kinematicInfo = kinematicInfo;
    }
}
