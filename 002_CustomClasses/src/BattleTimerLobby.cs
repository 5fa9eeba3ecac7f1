using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Counts the seconds spent waiting in the lobby for a battle, from the moment the countdown
/// screen starts it.
/// </summary>
internal sealed class BattleTimerLobby
{
	int _countId;

	public event Action<int> onSecondsChanged = delegate { };

	/// <summary>
	/// Starts again from zero; a count already running stops.
	/// </summary>
	public void StartCountUp()
	{
		_countId++;
		TaskRunner.Instance.Run(CountUp(_countId));
	}

	IEnumerator CountUp(int countId)
	{
		float elapsed = 0f;
		int lastSeconds = -1;
		while (countId == _countId)
		{
			int seconds = Mathf.FloorToInt(elapsed);
			if (seconds != lastSeconds)
			{
				lastSeconds = seconds;
				onSecondsChanged(seconds);
			}

			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
	}
}
