using Framework.Tick;
using UnityEngine;

/// <summary>
/// Measures a machine's altitude for its altimeter every updateInterval seconds, from sea level
/// or from the level's ground height as the config says.
/// </summary>
internal abstract class AltimeterManagerBase : ITickable
{
	Rigidbody _rigidbody;
	float _groundHeight;
	float _timeToUpdate;

	protected virtual float updateInterval
	{
		get { return 0.5f; }
	}

	/// <summary>
	/// Altitude in engine units.
	/// </summary>
	public float altitude { get; private set; }

	public void Initialise(Rigidbody machineRoot, float groundHeight, ITicker ticker)
	{
		_rigidbody = machineRoot;
		_groundHeight = groundHeight;
		ticker.Add(this);
	}

	public void Tick(float deltaSec)
	{
		if (_rigidbody == null)
			return;

		_timeToUpdate -= deltaSec;
		if (_timeToUpdate > 0f)
			return;
		_timeToUpdate = updateInterval;

		bool relativeToGround = Config.Current != null && Config.Current.HUDSettings.AltimeterRelativeToGroundLevel;
		altitude = _rigidbody.position.y - (relativeToGround ? _groundHeight : 0f);
	}
}
