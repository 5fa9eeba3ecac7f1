using System;
using Framework.Tick;
using UnityEngine;

/// <summary>
/// The lobby's ranked schedule: battles alternate between a non-ranked period and a ranked one.
/// Counts down the current period and tells listeners each second and on every switch.
/// </summary>
internal sealed class RankedBattleTimerLobby : ITickable
{
	int _nonRankedPeriod;
	int _rankedPeriod;
	float _timeIntoCycle;
	bool _isRanked;
	int _lastSeconds = -1;
	bool _hasSchedule;

	public event Action<bool> onModeChanged = delegate { };
	public event Action<int> onSecondsChanged = delegate { };
	public event Action<bool> onCanPlayRankedBattlesChanged = delegate { };

	/// <summary>
	/// Periods in seconds; timeIntoCycle counts from the start of the non-ranked period.
	/// </summary>
	public void StartCounting(int nonRankedPeriod, int rankedPeriod, float timeIntoCycle)
	{
		_nonRankedPeriod = nonRankedPeriod;
		_rankedPeriod = rankedPeriod;
		_timeIntoCycle = timeIntoCycle;

		bool couldPlay = _hasSchedule;
		_hasSchedule = nonRankedPeriod + rankedPeriod > 0;
		if (couldPlay != _hasSchedule)
			onCanPlayRankedBattlesChanged(_hasSchedule);

		Tick(0f);
	}

	public bool IsBattleRanked()
	{
		return _isRanked;
	}

	/// <summary>
	/// True once the lobby has sent the ranked schedule.
	/// </summary>
	public bool CanPlayRankedBattles()
	{
		return _hasSchedule;
	}

	public void Tick(float deltaSec)
	{
		if (!_hasSchedule)
			return;

		int cycle = _nonRankedPeriod + _rankedPeriod;
		_timeIntoCycle = Mathf.Repeat(_timeIntoCycle + deltaSec, cycle);

		bool isRanked = _timeIntoCycle >= _nonRankedPeriod;
		float periodEnd = isRanked ? cycle : _nonRankedPeriod;
		int seconds = Mathf.CeilToInt(periodEnd - _timeIntoCycle);

		if (isRanked != _isRanked)
		{
			_isRanked = isRanked;
			onModeChanged(isRanked);
		}
		if (seconds != _lastSeconds)
		{
			_lastSeconds = seconds;
			onSecondsChanged(seconds);
		}
	}
}
