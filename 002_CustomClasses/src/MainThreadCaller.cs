using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from network threads on the main thread, in the next Update. Init creates
/// the single instance, kept across scene loads.
/// </summary>
internal sealed class MainThreadCaller : MonoBehaviour
{
	public static MainThreadCaller Instance { get; private set; }

	readonly Queue<Action> _actions = new Queue<Action>();
	readonly object _lock = new object();

	public static void Init()
	{
		if (Instance != null)
			return;

		GameObject gameObject = new GameObject("MainThreadCaller");
		DontDestroyOnLoad(gameObject);
		Instance = gameObject.AddComponent<MainThreadCaller>();
	}

	public void PushAction(Action action)
	{
		lock (_lock)
			_actions.Enqueue(action);
	}

	void Update()
	{
		while (true)
		{
			Action action;
			lock (_lock)
			{
				if (_actions.Count == 0)
					return;
				action = _actions.Dequeue();
			}
			action();
		}
	}
}
