// Stands in for the Unity engine API: sound sources and clips (nothing is heard: a sound counts as played at once).
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float panLevel { get; set; } = 1f;
		public float spread { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public bool isPlaying => false;

		public void Play() { }
		public void PlayDelayed(float delay) { }
		public void Stop() { }
	}

	public class AudioListener : Behaviour
	{
	}
}
