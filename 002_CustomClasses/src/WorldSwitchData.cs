/*
 * Pushes the inspector's world switch time into the injected WorldSwitching when Start runs.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class WorldSwitchData : MonoBehaviour
{
    public float worldSwitchTime;

    #region Injected

    [Inject(true)]
    internal WorldSwitching worldSwitching { private get; set; }

    #endregion

    private void Start()
    {
        worldSwitching.worldSwitchTime = worldSwitchTime;
    }
}
