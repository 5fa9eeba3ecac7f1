namespace Svelto.Tasks
{
	/// <summary>
	/// Work that finishes on its own; a task collection waits until isDone.
	/// </summary>
	public interface IAbstractTask
	{
		bool isDone { get; }
	}
}
