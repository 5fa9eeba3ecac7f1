using System.Collections;
using UnityEngine;

namespace Svelto.Tasks
{
	/// <summary>
	/// A task made by TaskRunner.CreateTask. Start runs it (stopping a run still going), Stop ends
	/// the run at its current step.
	/// </summary>
	public class TaskRoutine
	{
		readonly IEnumerator _task;
		Coroutine _coroutine;

		internal TaskRoutine(IEnumerator task)
		{
			_task = task;
		}

		public void Start()
		{
			Stop();

			_coroutine = TaskRunner.Instance.runner.StartCoroutine(_task);
		}

		public void Stop()
		{
			if (_coroutine != null)
				TaskRunner.Instance.runner.StopCoroutine(_coroutine);

			_coroutine = null;
		}
	}
}
