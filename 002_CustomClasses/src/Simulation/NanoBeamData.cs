/*
 * Unity component holding the nano beam's respawn effect prefab and its destroyed and healed audio
 * event names, which Start hands to the injected HealingEffectsManager.
 */
using UnityEngine;
using Svelto.IoC;

namespace Simulation
{
    public class NanoBeamData : MonoBehaviour
    {
        public GameObject RespawnEffectPrefab;
        public string AudioCubeDestroyed = "NanoDisruptor_DisruptorHit";
        public string AudioCubeHealed = "NanoDisruptor_DisruptorHealCube";
       [Inject(optional = true)]
       internal HealingEffectsManager manager { private get; set; }
        
        void Start() {
            manager.Init(AudioCubeDestroyed, AudioCubeHealed, RespawnEffectPrefab);
        }
    }
}
