using UnityEngine;

/// <summary>
/// Stops chat flooding: a message is refused when too many were sent within a short window.
/// </summary>
internal static class FloodSilencer
{
	const int MAX_MESSAGES = 5;
	const float WINDOW_SECONDS = 5f;

	static readonly float[] _sendTimes = new float[MAX_MESSAGES];
	static int _next;

	/// <summary>
	/// True when the message may go out; it then counts towards the limit.
	/// </summary>
	public static bool ValidateFloodDetection()
	{
		float now = Time.realtimeSinceStartup;
		float oldest = _sendTimes[_next];
		if (oldest > 0f && now - oldest < WINDOW_SECONDS)
			return false;

		_sendTimes[_next] = now;
		_next = (_next + 1) % MAX_MESSAGES;
		return true;
	}
}
