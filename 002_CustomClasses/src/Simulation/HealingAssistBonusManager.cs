/*
 * Grants a heal-assist bonus to another player who heals the local player up to full health, at
 * most once per healer until the flags are reset. HealthTracker events drive everything. Initial
 * health creates a record for every player except the local one. A health change checks the heal
 * conditions and, when they are met, marks the healer, runs a local clock-cycles bonus command and
 * sends a reliable request to the server. Subscriptions are removed on framework destruction.
 */
using System.Collections.Generic;
using Riptide;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;

namespace Simulation
{
    internal sealed class HealingAssistBonusManager : IWaitForFrameworkDestruction, IInitialize
    {
        const float HEALING_ASSIST_BONUS_THRESHOLD = 0.01f;

        class HealerData
        {
            public int healedHealth;
            public bool respawnedAtLeastOneCpu;
            public bool assistBonusGiven;

            /// <summary>
            /// Clears every field, so the healer can earn the bonus again.
            /// </summary>
            public void ResetData()
            {
                healedHealth = 0;
                respawnedAtLeastOneCpu = false;
                assistBonusGiven = false;
            }
        }

        private Dictionary<int, HealerData> _healedHealthMap = new Dictionary<int, HealerData>();

        [Inject(true)]
        internal PlayerTeamsContainer playerTeamsContainer { get; private set; }

        [Inject(true)]
        internal INetworkEventManagerClient eventManagerClient { private get; set; }

        [Inject(true)]
        internal HealthTracker healthTracker { private get; set; }

        [Inject(true)]
        public ICommandFactory commandFactory { private get; set; }

        public void OnDependenciesInjected()
        {
            healthTracker.OnPlayerHealthInit += HandleOnInitialHealthReady;
            healthTracker.OnPlayerHealthChanged += HandleOnPlayerHealthChanged;
        }

        public void OnFrameworkDestroyed()
        {
            healthTracker.OnPlayerHealthInit -= HandleOnInitialHealthReady;
            healthTracker.OnPlayerHealthChanged -= HandleOnPlayerHealthChanged;
        }

        /// <summary>
        /// Only the flags are cleared; every record stays in the map.
        /// </summary>
        public void ResetAwardedBonuses()
        {
            foreach (var kvp in _healedHealthMap)
            {
                kvp.Value.ResetData();
            }
        }

        private void HandleOnInitialHealthReady(int playerId, int initialHealth)
        {
            if (!playerTeamsContainer.IsMe(playerId, TargetType.Player))
            {
                // Any earlier record for this player is replaced. The local player gets no entry,
                // so a healer id must belong to another initialised player, or the indexer throws.
                _healedHealthMap[playerId] = new HealerData();
            }
        }

        private void HandleOnPlayerHealthChanged(int shooterId, int playerId, int deltaHealth, TargetType shooterTargetType)
        {
            // All of these must hold: positive delta, the local player as target, a player as
            // source, health at 100% or more after the change, and no bonus yet. For example, a
            // heal from 90% to 100% qualifies, while a heal from 50% to 80% does not.
            if (deltaHealth > 0 //is heal?
                && playerTeamsContainer.IsMe(playerId, TargetType.Player) //is me?
                && (shooterTargetType == TargetType.Player) //is healed by a robot?
                && healthTracker.GetCurrentHealthPercent(playerId) >= 1.0f
                && !_healedHealthMap[shooterId].assistBonusGiven)
            {
                // The flag is set before sending, so further heals while at full health send
                // nothing more.
                _healedHealthMap[shooterId].assistBonusGiven = true;

                // One bonus unit of type HealAssist, built with the healer's id and the local
                // player's id.
                commandFactory.Build<SendClockCyclesBonusRequestCommand>(new SendClockCyclesBonusRequestCommandDependency(shooterId, playerTeamsContainer.localPlayerId,
                    1, BonusType.HealAssist)).Execute();

                eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.HeallingAssistBonusRequest,
                    new HealingAssistBonusRequestDependency(shooterId), MessageSendMode.Reliable);
            }
        }
    }
}
