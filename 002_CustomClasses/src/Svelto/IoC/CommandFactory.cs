using System;
using System.Reflection;
using Svelto.Command;

namespace Svelto.IoC
{
	/// <summary>
	/// Builds commands with the given constructor arguments and injects them from the container.
	/// </summary>
	public class CommandFactory : ICommandFactory
	{
		readonly IContainer _container;

		public CommandFactory(IContainer container)
		{
			_container = container;
		}

		public TCommand Build<TCommand>(params object[] args) where TCommand : ICommand
		{
			var command = (TCommand)Activator.CreateInstance(typeof(TCommand),
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

			return _container.Inject(command);
		}

		public void Execute<TCommand>(Action<TCommand> setup) where TCommand : ICommand
		{
			var command = Build<TCommand>();

			setup(command);
			command.Execute();
		}
	}
}
