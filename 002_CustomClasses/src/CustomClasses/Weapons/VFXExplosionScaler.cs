/*
 * Scales every particle system under an effects object by the ratio of the current explosion
 * radius to the full one. Initialize must run first to collect the systems, inactive ones
 * included, and record each start size.
 */
using UnityEngine;

namespace CustomClasses.Weapons
{
    internal class VFXExplosionScaler : MonoBehaviour
    {
        private float[] _initialSize;
        private ParticleSystem[] _systems;
        private int _systemsLength;

        public void Initialize(GameObject effects)
        {
            this._systems = effects.GetComponentsInChildren<ParticleSystem>(true);
            this._systemsLength = this._systems.Length;
            this._initialSize = new float[_systemsLength];

            for (int i = 0; i < _systemsLength; i++)
            {
                this._initialSize[i] = _systems[i].startSize;
            }
        }

        internal void ChangeScalar(float _currentExplosionRadius, float _explosionRadius)
        {
            for (int i = 0; i < _systemsLength; i++)
            {
                float ratio;

                // Sizes are always computed from the recorded initial values, so repeated calls do
                // not compound. Current 2 against full 4 halves each size, and a zero on either
                // side restores the original size.
                if (_currentExplosionRadius == 0 || _explosionRadius == 0)
                {
                    ratio = 1;
                }
                else
                {
                    ratio = _currentExplosionRadius / _explosionRadius;
                }

                 _systems[i].startSize = this._initialSize[i] * ratio;
            }
        }
    }
}
