/*
 * Removes itself outside multiplayer. Otherwise it samples per-frame FPS, averages every 30 frames
 * and reports the result to analytics, first after 10 seconds and then every 60.
 */
using UnityEngine;

public sealed class FrameRateTracker : MonoBehaviour
{
	private const int NO_AVE_FRAMES = 30;
	private float _FPS;
	private float[] _frameTimes;
	private int _counter;
	private float _timeLeft;

	private void Awake()
	{
		if (!WorldSwitching.IsMultiplayer())
		{
			Object.Destroy(this);
		}
	}

	private void Start()
	{
		_frameTimes = new float[NO_AVE_FRAMES];
		_timeLeft = 10f;
	}

	private void CalculateAveFPS()
	{
		float ave = 0f;
		foreach (float frame in _frameTimes)
		{
			ave += frame;
		}
		// Blends with the previous value: an old 50 and a new average of 60 give 55.
		_FPS = (_FPS + Mathf.Round(ave/ NO_AVE_FRAMES)) * 0.5f;
	}

	private void Update()
	{
		_frameTimes[_counter] = 1f / Time.deltaTime;
		_timeLeft -= Time.deltaTime;
		_counter++;
		if (_counter >= NO_AVE_FRAMES)
		{
			_counter = 0;
			CalculateAveFPS();
			// Checked only when the buffer wraps, so reports land on 30-frame boundaries.
			if (_timeLeft <= 0f)
			{
				AnalyticsEvent.BI_TrackFrameRate(_FPS, Application.loadedLevelName);
				_timeLeft = 60f;
			}
		}
	}
}
