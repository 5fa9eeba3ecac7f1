// Stands in for the Unity engine API: animation, curves and particles (nothing is animated or drawn: a clip counts as played at once).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys { get; set; } = new Keyframe[0];

		// Hermite interpolation between the keys, clamped at both ends.
		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time)
					continue;
				float dt = b.time - a.time;
				if (dt <= 0f)
					return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
	}

	public class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public float length => clip != null ? clip.length : 0f;
		public float time { get; set; }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool isPlaying => false;
		public AnimationState this[string name] => states.Find(s => s.name == name);

		public AnimationClip GetClip(string name) => this[name]?.clip;
		public bool Play() => clip != null;
		public bool Play(string animation) => this[animation] != null;
		public bool IsPlaying(string name) => false;
		public void Rewind() { }
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) { }
		public IEnumerator GetEnumerator() => states.GetEnumerator();
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool loop { get; set; } = true;
		public float time { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;

		public void Play(bool withChildren = true)
		{
			isPlaying = true;
			if (withChildren)
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
					child.isPlaying = true;
		}

		public void Stop(bool withChildren = true)
		{
			isPlaying = false;
			if (withChildren)
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
					child.isPlaying = false;
		}

		public bool IsAlive(bool withChildren = true) => isPlaying;
		public void Emit(int count) { }
		public void Simulate(float t, bool withChildren = true, bool restart = true) => time = restart ? t : time + t;
	}

	public class ParticleSystemRenderer : Renderer { }
}
