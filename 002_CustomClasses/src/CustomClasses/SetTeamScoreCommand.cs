/*
 * Command that passes a received TeamScoreDependency unchanged to the injected score handler; a
 * dependency of any other type is stored as null.
 */
using Svelto.Command;
using Svelto.IoC;

namespace CustomClasses
{
	sealed class SetTeamScoreCommand : ICommand, IInjectableCommand
	{
		[Inject(true)]
		public IScoreMessageHandler controller { private get; set; }

		public ICommand Inject<T>(T dependency)
		{
			_dependency = dependency as TeamScoreDependency;
			return this;
		}

		public void Execute()
		{
			controller.OnReceiveScore(_dependency);
		}

		private TeamScoreDependency _dependency;
	}
}
