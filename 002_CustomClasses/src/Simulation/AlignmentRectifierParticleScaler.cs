/*
 * Multiplies the object's local scale by a given factor and, unless scaleTransformOnly is set, the
 * particle start size too, so repeated calls compound.
 */
using UnityEngine;

namespace Simulation {
	public sealed class AlignmentRectifierParticleScaler : MonoBehaviour {
		public bool scaleTransformOnly;

		private ParticleSystem _particleSystem;

		private void OnEnable() {
			if (_particleSystem == null) {
				_particleSystem = GetComponent<ParticleSystem>();
			}
		}

		public void ScaleSize(float scaleFactor) {
			var newSize = transform.localScale;
			newSize *= scaleFactor;
			transform.localScale = newSize;

			if (!scaleTransformOnly) {
				// Needs _particleSystem, which is fetched only in OnEnable.
				_particleSystem.startSize *= scaleFactor;
			}
		}
	}
}
