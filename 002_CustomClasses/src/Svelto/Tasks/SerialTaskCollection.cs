using System.Collections;

namespace Svelto.Tasks
{
	/// <summary>
	/// Runs its tasks one after the other, in the order they were added.
	/// </summary>
	public class SerialTaskCollection : TaskCollection
	{
		protected override IEnumerator Run(IEnumerator[] tasks)
		{
			foreach (var task in tasks)
				yield return task;
		}
	}
}
