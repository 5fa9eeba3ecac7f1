// Stands in for the Unity engine API: the player's frame loop, script messages, coroutines and time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Behaviour> waitingForStart = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string pendingLevel;
		// Set by Application.Quit.
		internal static bool quit;

		// Raised with the level's name when a level load takes place (at the end of the frame that asked for it);
		// the stand-in has no scene files, so whoever builds a level's objects listens here.
		public static event Action<string> LevelLoaded;

		// Runs whole frames: Start for new scripts (again before Update and LateUpdate for scripts added meanwhile), FixedUpdate, Update, coroutines,
		// LateUpdate, end of frame, pending Destroy and level loads.
		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !quit; i++)
				RunFrame();
		}

		static void RunFrame()
		{
			Time.BeginFrame();
			StartNewScripts();
			if (Time.timeScale > 0f)
			{
				Broadcast("FixedUpdate");
				ResumeCoroutines(w => w is WaitForFixedUpdate);
			}
			StartNewScripts();
			Broadcast("Update");
			ResumeCoroutines(w => !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame));
			StartNewScripts();
			Broadcast("LateUpdate");
			ResumeCoroutines(w => w is WaitForEndOfFrame);
			foreach (KeyValuePair<Object, float> pending in destroyQueue.ToArray())
			{
				if (pending.Value > Time.time)
					continue;
				destroyQueue.Remove(pending);
				Object.DestroyNow(pending.Key);
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in gameObjects.ToArray())
					if (go.transform.parent == null && !go.keptOnLoad)
						Object.DestroyNow(go);
				Application.loadedLevelName = level;
				Time.LevelLoaded();
				LevelLoaded?.Invoke(level);
			}
		}

		// A script added during a step starts before the next step's messages, as in the engine.
		static void StartNewScripts()
		{
			foreach (Behaviour b in waitingForStart.ToArray())
			{
				if (!b.isActiveAndEnabled)
					continue;
				waitingForStart.Remove(b);
				b.started = true;
				Call(b, "Start");
			}
		}

		internal static void LoadLevel(string name) => pendingLevel = name;

		internal static void Broadcast(string message)
		{
			foreach (GameObject go in gameObjects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour b && b.started && b.isActiveAndEnabled)
							Call(b, message);
		}

		internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

		internal static void Awaken(Behaviour b)
		{
			b.awoken = true;
			Call(b, "Awake");
			if (b.m_Enabled && b.gameObject.activeInHierarchy)
				Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (!b.awoken)
			{
				Awaken(b);
				return;
			}
			if (b.enableCalled)
				return;
			b.enableCalled = true;
			if (!b.started && !waitingForStart.Contains(b))
				waitingForStart.Add(b);
			Call(b, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.enableCalled)
				return;
			b.enableCalled = false;
			Call(b, "OnDisable");
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b && go.activeInHierarchy)
				{
					if (!b.awoken)
						Awaken(b);
					else if (b.m_Enabled)
						Enable(b);
				}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b)
				{
					Disable(b);
					if (b is MonoBehaviour mb)
						StopCoroutines(mb, co => true);
				}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Deactivate(child.gameObject);
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			if (methods.TryGetValue((type, name, parameterCount), out MethodInfo found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(Behaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
			return methods[(type, name, parameterCount)] = found;
		}

		// Calls a script message as the engine does (private ones too); an IEnumerator result runs as a coroutine.
		// A sent message (SendMessage) may also reach a method taking one argument.
		internal static bool Call(Behaviour target, string name, bool sent = false, object argument = null)
		{
			MethodInfo method = FindMethod(target.GetType(), name, 0);
			if (sent && (argument != null || method == null))
				method = FindMethod(target.GetType(), name, 1) ?? method;
			if (method == null)
				return false;
			try
			{
				object[] args = method.GetParameters().Length == 0 ? null : new[] { argument };
				if (method.Invoke(target, args) is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
					StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == (object)owner && match(co))
					Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		static void ResumeCoroutines(Predicate<object> phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || !phase(co.wait))
					continue;
				if (!co.owner)
				{
					Finish(co);
					continue;
				}
				bool ready = co.wait is WaitForSeconds ? Time.time >= co.resumeAt && Time.frameCount > co.frame
					: co.wait is Coroutine inner ? inner.done
					: co.wait is WaitForEndOfFrame || co.wait is WaitForFixedUpdate || Time.frameCount > co.frame;
				if (ready)
					Advance(co);
			}
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Finish(co);
					Debug.LogException(e);
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
						Finish(co);
					continue;
				}
				object wait = top.Current;
				if (wait is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				co.wait = wait;
				co.frame = Time.frameCount;
				if (wait is WaitForSeconds ws)
					co.resumeAt = Time.time + ws.seconds;
				return;
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal object wait;
		internal int frame;
		internal float resumeAt;
		internal bool done;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		static float levelLoadTime;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
		public static float timeSinceLevelLoad => time - levelLoadTime;

		// One frame of the stand-in loop lasts one fixed step.
		internal static void BeginFrame()
		{
			frameCount++;
			unscaledDeltaTime = fixedDeltaTime;
			deltaTime = fixedDeltaTime * timeScale;
			unscaledTime += unscaledDeltaTime;
			time += deltaTime;
		}

		internal static void LevelLoaded() => levelLoadTime = time;
	}
}
