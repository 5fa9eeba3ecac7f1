/*
 * Applies a server time sync to NetworkTime, adding half the round-trip time (capped at 0.25 s) to
 * allow for latency. The synced time is also recorded as an event when a replay recording is in
 * progress.
 */
using Svelto.Command;
using Svelto.IoC;
using CustomClasses.ReplaySystem;
using CustomClasses.ReplaySystem.Events;
using UnityEngine;

namespace Simulation
{
	sealed class SyncGameTimeCommand : ICommand, IInjectableCommand
	{
		[Inject(optional = true)]
		public NetworkTime	            netTime				    { private get; set; }
		[Inject(optional = true)]
		public INetworkManager          networkManager          { private get; set; }
	    [Inject(optional = true)]
		public IReplayRecorder    replayRecorder          { private get; set; }
		internal NetworkEvents.SyncNetTimeDependency _dependency;

		public ICommand Inject<T>(T dependency)
		{
			_dependency = dependency as NetworkEvents.SyncNetTimeDependency;
			return this;
		}

		public void Execute()
		{
			// RTT is treated as milliseconds: 200 ms gives 200*0.5*0.001 = 0.1 s. A 600 ms RTT
			// would give 0.3 s, which is capped to 0.25 s.
			double gameTime = _dependency.netTime+Mathf.Min(0.25f, networkManager.RTT*.5f*.001f);

		    if (WorldSwitching.GetGameState() == GameState.Simulation
                || ReplayStatic.CompatibilityGameVersion < 6410) {
		        netTime.Submit(gameTime);

		        if (replayRecorder.IsRecording)
		        {
		            replayRecorder.RecordEvent(new ReplaySetNetworkTimeEvent(gameTime));
		        }
		    }
             
		}
	}
}
