using System.Collections.Generic;
using CustomClasses;
using Simulation.Network;
using Svelto.Context;
using Svelto.IoC;
using Xunit;

// Job 8: a received network event runs its client command, which updates the battle systems.
public class NetworkEventDispatchTests
{
	[Fact]
	public void DominationStateReachesTheListeners()
	{
		var container = new ContextContainer(new List<object>(), new BaseContainerHooks());
		var manager = new DominationManager();
		container.Bind<DominationManager>().AsInstance(manager);
		var states = new List<(DominationState, int)>();
		manager.onDominationStateChanged += (state, team) => states.Add((state, team));
		var command = new CommandFactory(container).Build<DominationStateChangeClientCommand>();

		command.Inject(new PlayerIdDependency(new byte[] { 255 }));
		command.Execute();
		command.Inject(new PlayerIdDependency(new byte[] { 2 }));
		command.Execute();

		Assert.Equal(new[] { (DominationState.Inactive, -1), (DominationState.Active, 2) }, states);
	}

	// Team deathmatch: team scores arrive as TeamScore events; an older message for a team is dropped.
	[Fact]
	public void TeamScoresKeepTheNewestMessagePerTeam()
	{
		var container = new ContextContainer(new List<object>(), new BaseContainerHooks());
		container.Bind<IScoreController>().AsSingle<ScoreController>();
		container.Bind<IScoreMessageHandler>().AsSingle<ScoreMessageHandlerMultiplayer>();
		var command = new CommandFactory(container).Build<SetTeamScoreCommand>();

		foreach (byte[] data in new[] { new byte[] { 10, 0, 0, 1, 5, 0 }, new byte[] { 3, 0, 0, 1, 4, 0 }, new byte[] { 7, 0, 0, 2, 1, 0 } })
			command.Inject(new TeamScoreDependency(data)).Execute();

		IScoreController scores = container.Build<IScoreController>();
		Assert.Equal(10u, scores.GetTeamScore(1));
		Assert.Equal(7u, scores.GetTeamScore(2));
	}
}
