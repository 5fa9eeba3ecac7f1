namespace Svelto.Command
{
	/// <summary>
	/// A command that takes several values before it executes.
	/// </summary>
	public interface IMultiInjectableCommand : ICommand
	{
		ICommand Inject(params object[] dependencies);
	}
}
