using System;
using Framework.Tick;
using Simulation;
using Svelto.Context;
using Svelto.IoC;
using Utility;
using Console = Utility.Console;

namespace CustomClasses
{
	/// <summary>
	/// Tracks the local player's respawn request. If the player is not alive within TIMEOUT seconds
	/// of network time, it raises a local RespawnCooldownExpired event.
	/// </summary>
	class LocalPlayerRespawnSync : IWaitForFrameworkInitialization, ITickable
	{
		[Inject(true)] internal BattleEndReporter                   battleEndReporter        { private get; set; }
		[Inject(true)] internal MachineSpawnDispatcher              spawnDispatcher           { private get; set; }
		[Inject(true)] internal PlayerTeamsContainer                teamsContainer            { private get; set; }
		[Inject(true)] internal LivePlayersContainer                livePlayersContainer      { private get; set; }
		[Inject(true)] internal INetworkEventManagerClient          networkEventManager       { private get; set; }

		bool         _respawnRequested;
		double       _lastRequestTime;
		byte[]       _dependencyData;
		bool         _battleEnded;

		/// <summary>
		/// Invoked when the server doesn't acknowledge our respawn request.
		/// </summary>
		public Action OnRespawnTimedOut;

		const double TIMEOUT = 3.0;


		public void OnFrameworkInitialized()
		{
			spawnDispatcher.onRespawnedIn   += OnPlayerRespawned;
			battleEndReporter.OnBattleEnded += OnBattleEnded;
		}


		void OnBattleEnded(bool isVictory)
		{
			// After the battle ends, Tick returns early for good, because nothing resets this
			// flag.
			_battleEnded     = true;
			_respawnRequested = false;
		}


		void OnPlayerRespawned(SpawnInParamaters data)
		{
			if (teamsContainer.IsMe(data.playerId, TargetType.Player))
			{
				_respawnRequested = false;
			}
		}


		internal void OnRespawnRequested()
		{
			_respawnRequested = true;
			_lastRequestTime = NetworkTime.Time;
		}


		public void Tick(float deltaSec)
		{
			if (_battleEnded)
				return;

			// Being alive counts as acknowledgement, even if the respawn event was missed.
			if (livePlayersContainer.IsPlayerAlive(TargetType.Player, teamsContainer.localPlayerId))
			{
				_respawnRequested = false;
			}

			// Strictly more than 3 s. For example, a request at 10.0 times out at the first tick
			// after 13.0.
			if (_respawnRequested && _lastRequestTime + TIMEOUT < NetworkTime.Time)
			{
				// Cleared before the callbacks run, so each request fires at most once.
				_respawnRequested = false;
				OnTimedOut();

				OnRespawnTimedOut?.Invoke();
			}
		}


		void OnTimedOut()
		{
			// Serialised lazily and then reused, which assumes localPlayerId does not change
			// afterwards.
			if (_dependencyData == null)
			{
				_dependencyData = new PlayerIdDependency(teamsContainer.localPlayerId).Serialise();
			}
			// Fed into the local event manager as if the server had sent it.
			networkEventManager.ReceiveEvent<LocalPlayerRespawnSync>(NetworkEvents.NetworkEvent.RespawnCooldownExpired, this, _dependencyData);
			Console.LogError($"player respawn request timed out! {_lastRequestTime}");
		}
	}
}
