/*
 * Sums the damage that other players deal to the local player's machine, keyed by shooter id, and
 * awards kill-assist bonuses when that machine is destroyed. Damage and destruction events from
 * the destruction reporter feed the per-shooter totals. The local player's initial health, taken
 * from the health tracker, is the divisor for each shooter's share. On destruction the killer is
 * removed and each remaining shooter above the threshold is rewarded. Subscriptions are added when
 * dependencies are injected and removed on framework destruction.
 */
using System.Collections.Generic;
using Riptide;
using Svelto.Command;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;

namespace Simulation
{
    //Keeps track of the damage done to the local machine by other players
    internal sealed class AssistBonusManager : IWaitForFrameworkDestruction, IInitialize
    {
        /// <summary>
        /// The comparison is strict: with 1000 total health, 150 damage (0.15) qualifies, but
        /// exactly 100 (0.1) does not.
        /// </summary>
        private const float KILL_ASSIST_BOUNS_PERCENTAGE_THRESHOLD = 0.1f;
        /// <summary>
        /// Only written when the health-init event is for the local player; it is the divisor in
        /// FlushAwardBonusesRequest.
        /// </summary>
        private int _myTotalHealth;
        /// <summary>
        /// Shooter id to damage accumulated since the last clear.
        /// </summary>
        private Dictionary<int, int> _damagingMachinesMap;

        [Inject(true)]
        internal DestructionReporter destructionReporter { private get; set; }

        [Inject(true)]
        internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(true)]
        internal INetworkEventManagerClient eventManagerClient { private get; set; }

        [Inject(true)]
        internal HealthTracker healthTracker { private get; set; }

        [Inject(true)]
        public ICommandFactory commandFactory { private get; set; }
        /// <summary>
        /// The map is created before the handlers are subscribed, so any event finds it ready.
        /// </summary>
        public void OnDependenciesInjected()
        {
            _damagingMachinesMap = new Dictionary<int, int>();

            destructionReporter.OnLocalPlayerCubesDestroyed += this.HandleOnLocalPlayerCubesDestroyed;
            destructionReporter.OnLocalPlayerCubeDamaged += this.HandleOnLocalPlayerCubesDamaged;

            healthTracker.OnPlayerHealthInit += HandleOnInitialHealthComputed;
        }

        public void OnFrameworkDestroyed()
        {
            _damagingMachinesMap.Clear();

            destructionReporter.OnLocalPlayerCubesDestroyed -= this.HandleOnLocalPlayerCubesDestroyed;
            destructionReporter.OnLocalPlayerCubeDamaged -= this.HandleOnLocalPlayerCubesDamaged;

            healthTracker.OnPlayerHealthInit -= HandleOnInitialHealthComputed;
        }

        public void ResetAwardedBonuses()
        {
            _damagingMachinesMap.Clear();
        }

        /// <summary>
        /// Self-inflicted damage is dropped here, but the destroyed handler below has no such
        /// check.
        /// </summary>
        private void HandleOnLocalPlayerCubesDamaged(int shooterId, FasterList<InstantiatedCube> damagedCubes)
        {
            if(playerTeamsContainer.IsMe(shooterId, TargetType.Player) == false)
            {
                CacheDamageTaken(shooterId, damagedCubes);
            }
        }

        private void HandleOnLocalPlayerCubesDestroyed(int shooterId, FasterList<InstantiatedCube> destroyedCubes, bool isMachineDestroyed)
        {
            // Caching first means the killing blow is counted before the killer's entry is
            // removed.
            CacheDamageTaken(shooterId, destroyedCubes);

            if (isMachineDestroyed)
            {
                DoNotAwardAssistToShooterIfTheyGetKillBonus(shooterId);

                FlushAwardBonusesRequest();
            }
        }

        private void DoNotAwardAssistToShooterIfTheyGetKillBonus(int shooterId)
        {
            _damagingMachinesMap.Remove(shooterId);
        }

        /// <summary>
        /// Each shooter over the threshold gets a local bonus command for one unit, and all of them
        /// go out together in a single reliable server event.
        /// </summary>
        private void FlushAwardBonusesRequest()
        {
            List<int> shootersToAwardBonusTo = new List<int>();

            foreach (var shooterIdToDamageMap in _damagingMachinesMap)
            {
                if ((shooterIdToDamageMap.Value / (float)_myTotalHealth) > KILL_ASSIST_BOUNS_PERCENTAGE_THRESHOLD)
                {
                    shootersToAwardBonusTo.Add(shooterIdToDamageMap.Key);

                    const uint bonusPerMachine = 1;

                    //local fake optimisations to avoid a function call to server. We still send the server the bonus request
                    commandFactory.Build<SendClockCyclesBonusRequestCommand>(new SendClockCyclesBonusRequestCommandDependency(shooterIdToDamageMap.Key, playerTeamsContainer.localPlayerId, bonusPerMachine, BonusType.KillAssist)).Execute();
                }
            }

            // If no shooter qualifies, no server event is sent.
            if (shootersToAwardBonusTo.Count > 0)
            {
                eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.AssistBonusRequest, new AssistBonusRequestDependency(shootersToAwardBonusTo), MessageSendMode.Reliable);
            }

            // Clearing the map makes the next life start from zero, whether or not anyone was
            // rewarded.
            _damagingMachinesMap.Clear();
        }

        private void HandleOnInitialHealthComputed(int playerId, int initialHealth)
        {
            if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
            {
                _myTotalHealth = initialHealth;
            }
        }

        /// <summary>
        /// The entry is seeded with 0 so that the += below never hits a missing key; for example,
        /// cubes taking 10, 20 and 5 add 35 to that shooter's total.
        /// </summary>
        private void CacheDamageTaken(int shooterId, FasterList<InstantiatedCube> damagedCubes)
        {
            int totalDamageToMyMachine = 0;

            if (_damagingMachinesMap.ContainsKey(shooterId) == false)
            {
                _damagingMachinesMap.Add(shooterId, 0);
            }

            for (int i = 0; i < damagedCubes.Count; i++)
            {
                totalDamageToMyMachine += damagedCubes[i].lastDamageApplied;
            }

            _damagingMachinesMap[shooterId] += totalDamageToMyMachine;
        }
    }
}
