using System;
using System.Collections;
using Svelto.Tasks;
using UnityEngine;

/// <summary>
/// Runs tasks as coroutines of one runner object, so they advance with the engine's frames and
/// may yield what the engine waits on.
/// </summary>
public class TaskRunner
{
	static TaskRunner _instance;

	Runner _runner;

	public static TaskRunner Instance
	{
		get
		{
			if (_instance == null)
				_instance = new TaskRunner();

			return _instance;
		}
	}

	public void Run(IEnumerator task)
	{
		runner.StartCoroutine(task);
	}

	public void Run(IEnumerable task)
	{
		Run(task.GetEnumerator());
	}

	/// <summary>
	/// Same as Run.
	/// </summary>
	public void RunManaged(IEnumerator task)
	{
		Run(task);
	}

	public void RunWithDelay(Action action, float seconds)
	{
		Run(Delayed(seconds, action));
	}

	public void RunWithDelay(IEnumerator task, float seconds)
	{
		Run(Delayed(seconds, task));
	}

	/// <summary>
	/// A task that starts only when told to, and can be stopped.
	/// </summary>
	public TaskRoutine CreateTask(IEnumerator task)
	{
		return new TaskRoutine(task);
	}

	public TaskRoutine CreateTask(IEnumerable task)
	{
		return new TaskRoutine(task.GetEnumerator());
	}

	internal MonoBehaviour runner
	{
		get
		{
			if (!_runner)
			{
				var go = new GameObject("TaskRunner");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<Runner>();
			}

			return _runner;
		}
	}

	static IEnumerator Delayed(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);

		action();
	}

	static IEnumerator Delayed(float seconds, IEnumerator task)
	{
		yield return new WaitForSeconds(seconds);
		yield return task;
	}

	class Runner : MonoBehaviour
	{
	}
}
