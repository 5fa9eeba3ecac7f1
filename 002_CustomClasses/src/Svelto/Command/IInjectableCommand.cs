namespace Svelto.Command
{
	/// <summary>
	/// A command that takes one value (the dispatched notification) before it executes.
	/// </summary>
	public interface IInjectableCommand : ICommand
	{
		ICommand Inject<T>(T dependency);
	}
}
