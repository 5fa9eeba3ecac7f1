/*
 * Turns cube destruction and cube healing into clock-cycle bonus requests. Each award is the sum
 * of the CPU ratings of the affected cubes. One command is built once after injection and reused:
 * SetFields refills it before every Execute. Spawn and respawn events both reset the player's
 * scouting bonuses. Teardown drops the command and removes every subscription.
 */
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;

namespace Simulation
{
	internal sealed class SinglePlayerBonusManager : IWaitForFrameworkDestruction, IInitialize
	{
		[Inject(true)] public DestructionReporter destructionReporter { private get; set; }
		[Inject(true)] public HealingReporter healingReporter { private get; set; }

		[Inject(true)]
		public INetworkEventManagerClient eventManagerClient { private get; set; }

		[Inject(true)] public PlayerTeamsContainer playerTeamsContainer { private get; set; }

		[Inject(true)]
		public CubeRatingData cubeRatingData { private get; set; }
		
		[Inject(true)]
		public MachineSpawnDispatcher machineSpawnDispatcher { private get; set; }

		[Inject(true)]
		public ScoutingBonusManager scoutingBonusManager { private get; set; }

		[Inject(true)]
		public ICommandFactory commandFactory { private get; set; }
		
		/// <summary>
		/// This is shared by every send, so each Execute must come straight after a SetFields call.
		/// Otherwise values from the previous bonus would go out again.
		/// </summary>
		private SendClockCyclesBonusRequestCommand _cachedSendClockCyclesBonusRequestCommand;
		
		/// <summary>
		/// The placeholder values -1, -1, 0 and BonusType.None are given here only to build the
		/// command. The handlers replace them through SetFields before each Execute.
		/// </summary>
		public void OnDependenciesInjected()
		{
			//We will use a SendClockCyclesBonusRequestCommand for sending all clock cycles we earned
			_cachedSendClockCyclesBonusRequestCommand = BuildSendBonusRequestCommand(-1, -1, 0, BonusType.None);
			
			destructionReporter.OnPlayerCubesDestroyed += HandleOnPlayerCubesDestroyed;
			healingReporter.OnPlayerCubesRespawned += HandleOnPlayerCubesRespawned;
			machineSpawnDispatcher.onSpawnedIn += HandleOnSpawnedIn;
			// A respawn uses the same handler as a first spawn, so scouting bonuses reset every
			// time the player comes back.
			machineSpawnDispatcher.onRespawnedIn += HandleOnSpawnedIn;
		}

		void HandleOnSpawnedIn(SpawnInParamaters data)
		{
			scoutingBonusManager.ResetAwardedBonuses(data.playerId);
		}

		public void OnFrameworkDestroyed()
		{
			// Once this is null, any handler call would fail, so the unsubscriptions that follow
			// are what stop the handlers from running.
			_cachedSendClockCyclesBonusRequestCommand = null;
			destructionReporter.OnPlayerCubesDestroyed -= HandleOnPlayerCubesDestroyed;
			healingReporter.OnPlayerCubesRespawned -= HandleOnPlayerCubesRespawned;
			machineSpawnDispatcher.onSpawnedIn -= HandleOnSpawnedIn;
			machineSpawnDispatcher.onRespawnedIn -= HandleOnSpawnedIn;
		}

		void HandleOnPlayerCubesDestroyed(int shooterId, int hitPlayerId, Svelto.DataStructures.FasterList<InstantiatedCube> destroyedCubes, bool isMachineDestroyed)
		{
			// Cubes count here only when IsMe accepts the shooter as a Player.
			if (playerTeamsContainer.IsMe(shooterId, TargetType.Player))
			{
				uint amountAwarded = 0;
				for (int i = 0; i < destroyedCubes.Count; i++)
				{
					// The CPU ratings add up as a uint. For example, cubes rated 5, 5 and 10 send
					// 20, and an empty list sends 0.
					amountAwarded += cubeRatingData.GetCubeCPURating(destroyedCubes[i].persistentCubeData.cubeType);
				}

				// Inside this branch the destroyed-cubes bonus is sent even when the sum is 0.
				_cachedSendClockCyclesBonusRequestCommand.SetFields(shooterId, hitPlayerId, amountAwarded, BonusType.DestroyedCubes);
				_cachedSendClockCyclesBonusRequestCommand.Execute();
				
				if (isMachineDestroyed)
				{
					// A destroyed machine adds a second request, quantity 1 of type Kill, sent
					// after the cube bonus.
					_cachedSendClockCyclesBonusRequestCommand.SetFields(shooterId, hitPlayerId, 1, BonusType.Kill);
					_cachedSendClockCyclesBonusRequestCommand.Execute();
				}
			}
		}

		void HandleOnPlayerCubesRespawned(int shooterId, int healedPlayerId,
		                                  Svelto.DataStructures.FasterList<InstantiatedCube> respawnedCubes,
		                                  TargetType shooterTargetType)
		{
			// Healing your own cubes earns nothing, and only shooters whose target type is Player
			// qualify.
			if (healedPlayerId != shooterId && shooterTargetType == TargetType.Player)
			{
				uint amountAwarded = 0;
				for (int i = 0; i < respawnedCubes.Count; i++)
				{
					amountAwarded += cubeRatingData.GetCubeCPURating(respawnedCubes[i].persistentCubeData.cubeType);
				}

				// The shooter is passed as the awarded player and the healed player as the
				// awarding player.
				_cachedSendClockCyclesBonusRequestCommand.SetFields(shooterId, healedPlayerId, amountAwarded, BonusType.HealCubes);
				_cachedSendClockCyclesBonusRequestCommand.Execute();
			}
		}

		SendClockCyclesBonusRequestCommand BuildSendBonusRequestCommand(int awardedPlayer, int awardingPlayer, uint quantity, BonusType bonusType)
		{
			// The dependency object carries the starting field values. This is called only once,
			// from OnDependenciesInjected.
			return commandFactory.Build<SendClockCyclesBonusRequestCommand>(new SendClockCyclesBonusRequestCommandDependency(awardedPlayer, awardingPlayer, quantity, bonusType));
		}
	}
}
