namespace Svelto.Tasks
{
	/// <summary>
	/// A task started by Execute.
	/// </summary>
	public interface ITask : IAbstractTask
	{
		void Execute();
	}
}
