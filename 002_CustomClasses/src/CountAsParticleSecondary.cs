using UnityEngine;

/// <summary>
/// Counts its game object against the secondary particle budget while it is active.
/// </summary>
public sealed class CountAsParticleSecondary : MonoBehaviour
{
	void OnEnable()
	{
		ParticleTracker.AddSecondary();
	}

	void OnDisable()
	{
		ParticleTracker.RemoveSecondary();
	}
}
