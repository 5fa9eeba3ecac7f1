using UnityEngine;

/// <summary>
/// Frame time as seen by the game code. The ticker feeds it once per frame (OnTick) and once per
/// physics step (OnPhysicsTick); the contexts prime it when a scene starts.
/// </summary>
public sealed class TimeC
{
	const float AVERAGE_WEIGHT = 0.1f;

	public static float deltaTime { get; private set; }
	public static float realDeltaTime { get; private set; }
	public static float unscaledDeltaTime { get; private set; }
	public static float fixedDeltaTime { get; private set; }
	public static float avgDeltaTime { get; private set; }
	public static int framesSinceSceneStart { get; private set; }
	public static int fixedFramesSinceSceneStart { get; private set; }

	public static float time
	{
		get { return Time.time; }
	}

	public static float timeSinceLevelLoad
	{
		get { return Time.timeSinceLevelLoad; }
	}

	public static float timeScale
	{
		get { return Time.timeScale; }
	}

	static float _lastLevelTime = float.MaxValue;

	public static void OnTick(float frameDeltaTime)
	{
		// A level load restarts timeSinceLevelLoad, and with it the frame counters.
		if (Time.timeSinceLevelLoad < _lastLevelTime)
		{
			framesSinceSceneStart = 0;
			fixedFramesSinceSceneStart = 0;
			avgDeltaTime = frameDeltaTime;
		}
		else
		{
			framesSinceSceneStart++;
			avgDeltaTime = Mathf.Lerp(avgDeltaTime, frameDeltaTime, AVERAGE_WEIGHT);
		}
		_lastLevelTime = Time.timeSinceLevelLoad;

		deltaTime = frameDeltaTime;
		unscaledDeltaTime = Time.unscaledDeltaTime;
		realDeltaTime = Time.timeScale > 0f ? frameDeltaTime / Time.timeScale : unscaledDeltaTime;
	}

	public static void OnPhysicsTick(float physicsDeltaTime)
	{
		fixedDeltaTime = physicsDeltaTime;
		fixedFramesSinceSceneStart++;
	}
}
