using System.Collections.Generic;
using CustomClasses;
using CustomClasses.ReplaySystem;
using NetworkEvents;
using Simulation.Network;
using Svelto.Context;
using Svelto.IoC;
using Xunit;

// A received network event runs its client command, which updates the battle systems.
[Collection("EngineLoop")]
public class NetworkEventDispatchTests
{
	class Recorder : IReplayRecorder
	{
		public readonly List<ReplayEvent> events = new List<ReplayEvent>();
		public bool IsRecording => true;
		public ReplayCameraData CameraData => null;
		public IReplayMetadataRecorder MetadataRecorder => null;
		public void RecordEvent(ReplayEvent ev, int overridePlayTick = -1) => events.Add(ev);
		public void RecordRemotePlayerMotion(int playerId, MachineMotionDependency motion) { }
		public void StopRecording() { }
	}

	// The battle arena's domination state (owner 255: no team dominates); unknown and broken events are dropped, the rest recorded for the replay.
	[Fact]
	public void ReceivedEventsRunTheirCommandAndGoIntoTheReplay()
	{
		var container = new ContextContainer(new List<object>(), new BaseContainerHooks());
		var recorder = new Recorder();
		var manager = new DominationManager();
		container.BindSelf<NetworkClientPool>();
		container.Bind<IReplayRecorder>().AsInstance(recorder);
		container.Bind<DominationManager>().AsInstance(manager);
		container.Bind<INetworkEventManagerClient>().AsSingle<NetworkEventManagerClient>();
		var states = new List<(DominationState, int)>();
		manager.onDominationStateChanged += (state, team) => states.Add((state, team));
		var events = container.Build<INetworkEventManagerClient>();
		events.RegisterEvent<PlayerIdDependency>(NetworkEvent.DominationStateChange, new CommandFactory(container).Build<DominationStateChangeClientCommand>());

		events.ReceiveEvent(NetworkEvent.DominationStateChange, 3, new byte[] { 255 });
		events.ReceiveEvent(NetworkEvent.DominationStateChange, 3, new byte[] { 2 });
		events.ReceiveEvent(NetworkEvent.DominationStateChange, 3, new byte[0]);
		events.ReceiveEvent(NetworkEvent.WeaponFireMiss, 3, new byte[] { 1 });

		Assert.Equal(new[] { (DominationState.Inactive, -1), (DominationState.Active, 2) }, states);
		Assert.Equal(2, recorder.events.Count);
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
