using System.Collections.Generic;

/// <summary>
/// The Fabric event name of each game sound event: the event's own name, cached so posting a
/// sound does not build a new string each time.
/// </summary>
public static class AudioFabricEvent
{
	static readonly Dictionary<AudioFabricGameEvents, string> _names = new Dictionary<AudioFabricGameEvents, string>();

	public static string Name(AudioFabricGameEvents gameEvent)
	{
		string name;
		if (!_names.TryGetValue(gameEvent, out name))
		{
			name = gameEvent.ToString();
			_names.Add(gameEvent, name);
		}
		return name;
	}
}
