using UnityEngine;

/// <summary>
/// Counts its game object against the particle budget while it is active.
/// </summary>
public sealed class CountAsParticle : MonoBehaviour
{
	void OnEnable()
	{
		ParticleTracker.Add();
	}

	void OnDisable()
	{
		ParticleTracker.Remove();
	}
}
