using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// The overclock level-up effect: every particle system under it plays from the start.
    /// </summary>
    public sealed class LevelUpEffect : MonoBehaviour
    {
        ParticleSystem[] _particles;

        public void LevelUp()
        {
            if (_particles == null)
                _particles = GetComponentsInChildren<ParticleSystem>(true);

            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Stop();
                _particles[i].Play();
            }
        }
    }
}
