/*
 * At Start in a night battle, scales this object's Light intensity, and any PulsatingLight base
 * intensity and pulse offset, by multiplierAtNight. At the default of 1.25, an intensity of 2
 * becomes 2.5.
 */
using UnityEngine;

namespace CustomClasses
{
    class NightBattleLightMultiplier : MonoBehaviour
    {
        [Header("Light intensity will be multiplied by this much at night")]
        public float multiplierAtNight = 1.25f;

        void Start()
        {
            if (LobbyClientUnity.nightBattle == false)
                return;

            var pLamp = GetComponent<PulsatingLight>();
            if (pLamp != null)
            {
                pLamp.baseIntensity *= multiplierAtNight;
                pLamp.intensityPulseOffset *= multiplierAtNight;
            }

            var light = GetComponent<Light>();
            if (light != null)
            {
                light.intensity *= multiplierAtNight;
            }
        }
    }
}
