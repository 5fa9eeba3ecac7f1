using UnityEngine;

/// <summary>
/// Keeps count of the particle effects alive (those marked CountAsParticle, and a secondary
/// budget for CountAsParticleSecondary) so new effects are skipped once the budget for the
/// quality level is used up.
/// </summary>
public static class ParticleTracker
{
	const int PARTICLES_PER_QUALITY_LEVEL = 40;
	const int MIN_PARTICLES = 20;
	const float SECONDARY_SHARE = 0.25f;

	static int _count;
	static int _secondaryCount;
	static int _limit = int.MaxValue;
	static int _secondaryLimit = int.MaxValue;

	public static bool IsLowQuality
	{
		get { return QualitySettingsUtility.qualityLevel <= QualityLevel.Low; }
	}

	/// <summary>
	/// Sets the budgets from the quality level and the config; call after QualitySettingsUtility.Initiate.
	/// </summary>
	public static void Initiate()
	{
		_count = 0;
		_secondaryCount = 0;

		if (Config.Current != null && !Config.Current.Graphics.UseParticleEffectLimit)
		{
			_limit = int.MaxValue;
			_secondaryLimit = int.MaxValue;
			return;
		}

		float multiplier = Config.Current != null ? Config.Current.Graphics.ParticleEffectLimitMultiplier : 1f;
		_limit = Mathf.RoundToInt(Mathf.Max(MIN_PARTICLES, PARTICLES_PER_QUALITY_LEVEL * QualitySettingsUtility.qualityLevel) * multiplier);
		_secondaryLimit = Mathf.RoundToInt(_limit * SECONDARY_SHARE);
	}

	public static bool InBounds()
	{
		return _count < _limit;
	}

	public static bool InBoundsSecondary()
	{
		return _secondaryCount < _secondaryLimit;
	}

	public static void Add()
	{
		_count++;
	}

	public static void Remove()
	{
		_count = Mathf.Max(0, _count - 1);
	}

	public static void AddSecondary()
	{
		_secondaryCount++;
	}

	public static void RemoveSecondary()
	{
		_secondaryCount = Mathf.Max(0, _secondaryCount - 1);
	}
}
