using System;

namespace Svelto.Command
{
	public interface ICommandFactory
	{
		/// <summary>
		/// Builds the command with these constructor arguments and injects its dependencies.
		/// </summary>
		TCommand Build<TCommand>(params object[] args) where TCommand : ICommand;

		/// <summary>
		/// Builds the command, lets setup prepare it, then executes it.
		/// </summary>
		void Execute<TCommand>(Action<TCommand> setup) where TCommand : ICommand;
	}
}
