/*
 * At start, quality levels 0 to 2 keep the child Projector, set to ignore
 * GameLayers.PROJECTOR_MUST_IGNORE, and destroy the child Light; higher levels destroy the
 * Projector instead.
 */
using UnityEngine;

public sealed class LightSwitcher : MonoBehaviour, ISkipCubeCombining
{
    // Use this for initialization
    void Start()
    {
        if (QualitySettings.GetQualityLevel() <= 2)
        {
            Projector proj = GetComponentInChildren<Projector>();
            proj.ignoreLayers = GameLayers.PROJECTOR_MUST_IGNORE;

            var light = GetComponentInChildren<Light>();
            Destroy(light);
        }
        else
        {
            Destroy(GetComponentInChildren<Projector>());
        }
    }
}
