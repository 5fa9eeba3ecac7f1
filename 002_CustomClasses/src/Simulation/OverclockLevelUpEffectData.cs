/*
 * Holds the prefab and audio name for a level-up effect and hands itself to the effects manager on
 * Start.
 */
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    public class OverclockLevelUpEffectData : MonoBehaviour
    {
        [Inject(true)]
        internal OverclockerEffectsManager overclockerEffectsManager { private get; set; }

        public GameObject overclockEffectPrefab;
        public string audioEffectName;
        
        private void Start()
        {
            overclockerEffectsManager.RegisterLevelUpEffectData(this);
        }
    }
}
