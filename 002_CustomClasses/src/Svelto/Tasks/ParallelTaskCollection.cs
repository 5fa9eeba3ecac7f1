using System.Collections;

namespace Svelto.Tasks
{
	/// <summary>
	/// Starts all its tasks at once and finishes when the last one does.
	/// </summary>
	public class ParallelTaskCollection : TaskCollection
	{
		protected override IEnumerator Run(IEnumerator[] tasks)
		{
			int running = tasks.Length;

			foreach (var task in tasks)
				TaskRunner.Instance.Run(Counted(task, () => running--));

			while (running > 0)
				yield return null;
		}

		static IEnumerator Counted(IEnumerator task, System.Action done)
		{
			yield return task;

			done();
		}
	}
}
