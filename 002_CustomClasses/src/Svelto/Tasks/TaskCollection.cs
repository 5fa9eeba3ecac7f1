using System;
using System.Collections;
using System.Collections.Generic;

namespace Svelto.Tasks
{
	/// <summary>
	/// Tasks run together as one enumerator, which can be run or yielded from another task. A run
	/// takes the tasks added so far; onComplete is raised when they have all finished.
	/// </summary>
	public abstract class TaskCollection : IEnumerator
	{
		readonly List<IEnumerator> _tasks = new List<IEnumerator>();
		IEnumerator _run;

		public event Action onComplete;

		public void Add(IEnumerator task)
		{
			_tasks.Add(task);
		}

		public void Add(ITask task)
		{
			_tasks.Add(WaitFor(task));
		}

		public object Current
		{
			get { return _run == null ? null : _run.Current; }
		}

		public bool MoveNext()
		{
			if (_run == null)
			{
				var tasks = _tasks.ToArray();
				_tasks.Clear();
				_run = Run(tasks);
			}

			if (_run.MoveNext())
				return true;

			_run = null;
			if (onComplete != null)
				onComplete();

			return false;
		}

		public void Reset()
		{
		}

		protected abstract IEnumerator Run(IEnumerator[] tasks);

		static IEnumerator WaitFor(ITask task)
		{
			task.Execute();

			while (task.isDone == false)
				yield return null;
		}
	}
}
