using UnityEngine;

/// <summary>
/// Frame time as the game code reads it. OnTick and OnPhysicsTick feed it (the contexts seed it
/// when a scene starts); a frame nobody fed is read from the engine's clock on first use.
/// </summary>
public sealed class TimeC
{
	const float AVERAGE_WEIGHT = 0.1f;

	static float _deltaTime;
	static float _realDeltaTime;
	static float _unscaledDeltaTime;
	static float _fixedDeltaTime;
	static float _avgDeltaTime;
	static int _lastFedFrame = -1;
	static int _sceneStartFrame;
	static float _lastLevelTime = float.MaxValue;

	public static float deltaTime
	{
		get { Refresh(); return _deltaTime; }
	}

	/// <summary>
	/// The frame's length in real seconds, whatever the time scale (while it is above zero).
	/// </summary>
	public static float realDeltaTime
	{
		get { Refresh(); return _realDeltaTime; }
	}

	public static float unscaledDeltaTime
	{
		get { Refresh(); return _unscaledDeltaTime; }
	}

	public static float avgDeltaTime
	{
		get { Refresh(); return _avgDeltaTime; }
	}

	public static int framesSinceSceneStart
	{
		get { Refresh(); return Time.frameCount - _sceneStartFrame; }
	}

	public static float fixedDeltaTime
	{
		get { Refresh(); return _fixedDeltaTime; }
	}

	public static int fixedFramesSinceSceneStart
	{
		get { return Mathf.FloorToInt(Time.timeSinceLevelLoad / fixedDeltaTime); }
	}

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

	public static void OnTick(float frameDeltaTime)
	{
		_lastFedFrame = Time.frameCount;

		// A level load restarts timeSinceLevelLoad, and with it the frame count and the average.
		if (Time.timeSinceLevelLoad < _lastLevelTime)
		{
			_sceneStartFrame = Time.frameCount;
			_avgDeltaTime = frameDeltaTime;
		}
		else
		{
			_avgDeltaTime = Mathf.Lerp(_avgDeltaTime, frameDeltaTime, AVERAGE_WEIGHT);
		}
		_lastLevelTime = Time.timeSinceLevelLoad;

		_deltaTime = frameDeltaTime;
		_fixedDeltaTime = Time.fixedDeltaTime;
		_unscaledDeltaTime = Time.unscaledDeltaTime;
		_realDeltaTime = Time.timeScale > 0f ? frameDeltaTime / Time.timeScale : _unscaledDeltaTime;
	}

	public static void OnPhysicsTick(float physicsDeltaTime)
	{
		_fixedDeltaTime = physicsDeltaTime;
	}

	static void Refresh()
	{
		if (Time.frameCount != _lastFedFrame)
			OnTick(Time.deltaTime);
	}
}
