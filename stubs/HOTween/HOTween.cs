// Stand-in for HOTween: tweens and sequences run on the frame clock; at the end each target property takes its end value and the callbacks run (no in-between values).
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween
{
	public enum EaseType
	{
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		EaseInQuad,
		EaseInCubic
	}

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType;
		internal TweenDelegate.TweenCallback onComplete;

		public TweenParms Prop(string propName, object endVal)
		{
			props.Add(new KeyValuePair<string, object>(propName, endVal));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			this.easeType = easeType;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}

		public TweenParms OnComplete(GameObject sendMessageTarget, string methodName, object value, SendMessageOptions options)
		{
			onComplete = () => sendMessageTarget.SendMessage(methodName, value, options);
			return this;
		}
	}

	public class SequenceParms
	{
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallback onUpdate;

		public SequenceParms OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}

		public SequenceParms OnUpdate(TweenDelegate.TweenCallback function)
		{
			onUpdate = function;
			return this;
		}
	}

	public abstract class ABSTweenComponent
	{
		protected float elapsed;

		public int loops = 1;

		public abstract float duration { get; }

		public void Play()
		{
			HOTween.Add(this);
		}

		public void Restart()
		{
			Rewind();
			Play();
		}

		public void Kill()
		{
			HOTween.Remove(this);
		}

		protected virtual void Rewind()
		{
			elapsed = 0f;
		}

		// Moves the clock on; returns true once the last loop has ended.
		internal abstract bool Advance(float deltaTime);
	}

	public class Tweener : ABSTweenComponent
	{
		readonly object _target;
		readonly float _duration;
		readonly TweenParms _parms;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			_target = target;
			_duration = duration;
			_parms = parms;
		}

		public override float duration { get { return _duration; } }

		internal void Finish()
		{
			foreach (KeyValuePair<string, object> prop in _parms.props)
				SetValue(prop.Key, prop.Value);
			if (_parms.onComplete != null)
				_parms.onComplete();
		}

		void SetValue(string name, object value)
		{
			Type type = _target.GetType();
			PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (property != null)
			{
				property.SetValue(_target, Fit(value, property.PropertyType));
				return;
			}
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			field.SetValue(_target, Fit(value, field.FieldType));
		}

		static object Fit(object value, Type type)
		{
			return type.IsPrimitive && value is IConvertible ? Convert.ChangeType(value, type) : value;
		}

		internal override bool Advance(float deltaTime)
		{
			elapsed += deltaTime;
			if (elapsed < _duration)
				return false;
			Finish();
			return true;
		}
	}

	public class Sequence : ABSTweenComponent
	{
		readonly SequenceParms _parms;
		// Each entry is a tweener, or null for an interval; they run one after another.
		readonly List<KeyValuePair<Tweener, float>> _items = new List<KeyValuePair<Tweener, float>>();
		int _next;
		int _loopsDone;

		public Sequence() : this(new SequenceParms())
		{
		}

		public Sequence(SequenceParms parms)
		{
			_parms = parms;
		}

		public override float duration
		{
			get
			{
				float total = 0f;
				foreach (KeyValuePair<Tweener, float> item in _items)
					total += item.Value;
				return total;
			}
		}

		public float Append(Tweener tweener)
		{
			tweener.Kill();
			_items.Add(new KeyValuePair<Tweener, float>(tweener, tweener.duration));
			return duration;
		}

		public float AppendInterval(float duration)
		{
			_items.Add(new KeyValuePair<Tweener, float>(null, duration));
			return this.duration;
		}

		protected override void Rewind()
		{
			base.Rewind();
			_next = 0;
			_loopsDone = 0;
		}

		internal override bool Advance(float deltaTime)
		{
			elapsed += deltaTime;
			if (_parms.onUpdate != null)
				_parms.onUpdate();
			float end = 0f;
			for (int i = 0; i < _items.Count; i++)
			{
				end += _items[i].Value;
				if (i < _next)
					continue;
				if (elapsed < end)
					return false;
				_next = i + 1;
				if (_items[i].Key != null)
					_items[i].Key.Finish();
			}
			_loopsDone++;
			if (loops < 0 || _loopsDone < loops)
			{
				elapsed -= end;
				_next = 0;
				return false;
			}
			if (_parms.onComplete != null)
				_parms.onComplete();
			return true;
		}
	}

	public static class HOTween
	{
		static readonly List<ABSTweenComponent> _running = new List<ABSTweenComponent>();
		static GameObject _driver;

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener tweener = new Tweener(p_target, p_duration, p_parms);
			tweener.Play();
			return tweener;
		}

		internal static void Add(ABSTweenComponent tween)
		{
			if (_driver == null)
			{
				_driver = new GameObject("HOTween");
				_driver.AddComponent<HOTweenDriver>();
				UnityEngine.Object.DontDestroyOnLoad(_driver);
			}
			if (!_running.Contains(tween))
				_running.Add(tween);
		}

		internal static void Remove(ABSTweenComponent tween)
		{
			_running.Remove(tween);
		}

		internal static void Update(float deltaTime)
		{
			foreach (ABSTweenComponent tween in _running.ToArray())
				if (_running.Contains(tween) && tween.Advance(deltaTime))
					_running.Remove(tween);
		}
	}

	internal class HOTweenDriver : MonoBehaviour
	{
		void Update()
		{
			HOTween.Update(Time.deltaTime);
		}
	}
}
