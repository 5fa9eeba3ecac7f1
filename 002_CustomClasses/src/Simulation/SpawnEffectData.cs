/*
 * On Start, hands the inspector-set spawn effect prefab and spawn audio event name to the injected
 * effect and audio services.
 */
using CustomClasses;
using UnityEngine;
using Svelto.IoC;

namespace Simulation
{
    public class SpawnEffectData : MonoBehaviour
    {
		[Inject(true)]
        internal MachineSpawnEffect spawnEffect { private get; set; }

        [Inject(true)]
        internal ISpawnAudio spawnAudio { private get; set; }


        public GameObject spawnEffectPrefab;
        public string spawnAudioEffect;


        void Start()
        {
            spawnEffect.RegisterEffectPrefab(spawnEffectPrefab);
            spawnAudio.RegisterAudioEvent(spawnAudioEffect);
        }
    }
}
