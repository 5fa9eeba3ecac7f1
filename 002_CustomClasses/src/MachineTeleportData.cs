/*
 * A Unity component that, in Start, copies its inspector-assigned ExplosionPrefab onto the
 * injected MachineSelfDestructEffect; injection must happen before Start or the assignment throws.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class MachineTeleportData : MonoBehaviour
{
    [Inject(true)]
    internal MachineSelfDestructEffect machineTelport { private get; set; }

    public GameObject ExplosionPrefab;

    void Start()
    {
        machineTelport.ExplosionPrefab = ExplosionPrefab;
    }
}
