using Framework.Tick;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Movement parts lose upward force as a robot nears the height ceiling above the map's ground,
/// and reach none at the ceiling itself. A modifier above 1 raises the ceiling.
/// </summary>
internal sealed class CeilingHeightManager : ITickable
{
	const float CEILING_HEIGHT = 250f;
	const float FALLOFF_RANGE = 50f;
	const float BOB_AMPLITUDE = 0.5f;
	const float BOB_SPEED = 1.5f;

	[Inject(true)]
	public GroundHeightManager groundHeightManager { private get; set; }

	float _time;

	public void Tick(float deltaSec)
	{
		_time += deltaSec;
	}

	/// <summary>
	/// Only a positive (upward) force is reduced.
	/// </summary>
	public float ApplyMaxCeilingToForce(float force, float height, float modifier = 1f)
	{
		if (force <= 0f)
			return force;
		return force * GetCeilingMultiplier(height, modifier);
	}

	public Vector3 ApplyMaxCeilingToForce(Vector3 force, float height, float modifier = 1f)
	{
		if (force.y > 0f)
			force.y *= GetCeilingMultiplier(height, modifier);
		return force;
	}

	public Vector3 ApplyMaxCeilingToForceXYZ(Vector3 force, float height, float modifier = 1f)
	{
		return force * GetCeilingMultiplier(height, modifier);
	}

	/// <summary>
	/// A small up and down drift that grows as the robot is held against the ceiling.
	/// </summary>
	public float GetBobModification(float height)
	{
		float closeness = 1f - GetCeilingMultiplier(height, 1f);
		return closeness * Mathf.Sin(_time * BOB_SPEED) * BOB_AMPLITUDE;
	}

	float GetCeilingMultiplier(float height, float modifier)
	{
		float ceiling = groundHeightManager.GetGroundHeight() + CEILING_HEIGHT * modifier;
		return Mathf.Clamp01((ceiling - height) / FALLOFF_RANGE);
	}
}
