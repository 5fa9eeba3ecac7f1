using Framework.Tick;
using UnityEngine;

/// <summary>
/// Measures a machine's speed for its speedometer: every updateInterval seconds it takes the
/// body's speed, averaged over the last numToAverage readings.
/// </summary>
internal abstract class SpeedometerManagerBase : ITickable
{
	Rigidbody _rigidbody;
	float[] _samples;
	int _nextSample;
	float _timeToUpdate;

	protected virtual int numToAverage
	{
		get { return 5; }
	}

	protected virtual float updateInterval
	{
		get { return 0.25f; }
	}

	/// <summary>
	/// Speed in engine units per second.
	/// </summary>
	public float speed { get; private set; }

	public void Initialise(Rigidbody machineRoot, ITicker ticker)
	{
		_rigidbody = machineRoot;
		_samples = new float[Mathf.Max(1, numToAverage)];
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

		_samples[_nextSample] = _rigidbody.velocity.magnitude;
		_nextSample = (_nextSample + 1) % _samples.Length;

		float sum = 0f;
		for (int i = 0; i < _samples.Length; i++)
			sum += _samples[i];
		speed = sum / _samples.Length;
	}
}
