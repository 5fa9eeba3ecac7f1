/*
 * Command whose Inject stores a MachineDestroyedDependency and returns the command itself, so the
 * call can be chained.
 */
using Svelto.Command;

internal sealed class OnMachineDestroyedClientCommand : ICommand, IInjectableCommand
{
	MachineDestroyedDependency _dependency;

	public ICommand Inject<T>(T dependency)
	{
		_dependency = dependency as MachineDestroyedDependency;
		return this;
	}

	public void Execute()
	{

	}
}
