/*
 * Relays kill and spawn events from the injected destruction reporter and machine spawn dispatcher
 * through this object's own events. Spawn events flagged isOtherMachine are dropped, and kills are
 * passed on unfiltered. Handlers are attached in OnDependenciesInjected and detached in
 * OnFrameworkDestroyed, so the two must stay paired.
 */
using System;
using JetBrains.Annotations;
using Svelto.Context;
using Svelto.IoC;

namespace Simulation
{
	[Obsolete]
	internal sealed class SinglePlayerBattleEventStreamManager:IWaitForFrameworkDestruction, IInitialize, IBattleEventStreamManager
	{
		[Inject(true)]
		public DestructionReporter destructionReporter { private get; set; }

		[Inject(true)]
		public MachineSpawnDispatcher machineDispatcher { private get; set; }

		public event Action<int, bool> OnPlayerScoredGoal;

		/// <summary>
		/// The empty default delegate lets the handlers below raise this event with no null check
		/// when nothing has subscribed.
		/// </summary>
		public event Action<int> OnPlayerSpawnedIn = delegate {};

		[UsedImplicitly]
		public event Action<int, string> OnPlayerSpawnedOut = delegate {};

		public event Action<int, int> OnPlayerWasKilledBy = delegate {};

		public void OnDependenciesInjected()
		{
			// This runs after injection, because the subscriptions dereference the injected
			// properties.
			destructionReporter.OnMachineKilled += MachineDestroyed;
			machineDispatcher.onSpawnedIn += PlayerSpawnedIn;
			machineDispatcher.onSpawnedOut += PlayerSpawnedOut;
		}

		void PlayerSpawnedIn(SpawnInParamaters paramaters)
		{
			// Only spawns without the isOtherMachine flag reach listeners.
			if (paramaters.isOtherMachine)
				return;
			OnPlayerSpawnedIn(paramaters.playerId);
		}

		void PlayerSpawnedOut(SpawnOutParamaters paramaters)
		{
			if (paramaters.isOtherMachine)
				return;
			OnPlayerSpawnedOut(paramaters.playerId, paramaters.playerName);
		}

		public void PlayerWasKilledBy(int player, int shooter) {}

		void MachineDestroyed(int ownerId, int shooterId)
		{
			OnPlayerWasKilledBy(ownerId, shooterId);
		}

		public void OnFrameworkDestroyed()
		{
			// These must remove the same method groups added above, or the reporter and dispatcher
			// keep calling into this object after teardown.
			destructionReporter.OnMachineKilled -= MachineDestroyed;
			machineDispatcher.onSpawnedIn -= PlayerSpawnedIn;
			machineDispatcher.onSpawnedOut -= PlayerSpawnedOut;
		}

		public void PlayerScoredGoal(int player, bool own) {}
	}
}
