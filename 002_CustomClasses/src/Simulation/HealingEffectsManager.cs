using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// The sounds and the respawn effect of the healing beam, set once by the first beam that
    /// loads.
    /// </summary>
    internal sealed class HealingEffectsManager
    {
        public string audioCubeDestroyed { get; private set; }
        public string audioCubeHealed { get; private set; }
        public GameObject respawnEffectPrefab { get; private set; }
        public bool isInitialised { get; private set; }

        public void Init(string cubeDestroyedAudio, string cubeHealedAudio, GameObject respawnEffect)
        {
            if (isInitialised)
                return;

            audioCubeDestroyed = cubeDestroyedAudio;
            audioCubeHealed = cubeHealedAudio;
            respawnEffectPrefab = respawnEffect;
            isInitialised = true;
        }
    }
}
