/*
 * Central registry for power-ups on the client. Definitions arrive from the database command and
 * are keyed by definition id. Live instances come from spawn commands and are keyed by instance
 * id. Unregistering only queues an id; the next Tick first despawns and removes the queued
 * instances, then ticks the rest. The class also holds the database-initialized flag that pending
 * spawn commands poll, and it forwards pickup notifications to subscribers.
 */
using System.Collections.Generic;
using Svelto.DataStructures;
using Framework.Tick;
using Utility;

namespace CustomClasses.PowerUps
{
    internal class PowerUpManager : ITickable
    {
        private readonly Dictionary<uint, PowerUpDefinition> _definitionDictionary = new Dictionary<uint, PowerUpDefinition>();
        private readonly Dictionary<int, PowerUpInstance> _powerUpDictionary = new Dictionary<int, PowerUpInstance>();
        /// <summary>
        /// Ids queued by UnregisterPowerUp; only Tick removes entries from _powerUpDictionary, and
        /// never while enumerating it.
        /// </summary>
        private readonly FasterList<int> _powerUpsToDespawn = new FasterList<int>();

        public PowerUpManager()
        {
            
        }

        public bool definitionDatabaseInitialized { get; set; }
        public event PowerUpPickedUp OnPowerUpPickedUp;

        /// <summary>
        /// The first registration of an id wins; a later duplicate is logged and ignored.
        /// </summary>
        internal void RegisterDefinition(PowerUpDefinition definition)
        {
            var id = definition.id;
            if (_definitionDictionary.ContainsKey(id))
            {
                Console.LogError(string.Format("PowerUpDefinition with ID {0} is already registered!", id));
                return;
            }
            _definitionDictionary.Add(id, definition);
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        internal PowerUpDefinition GetDefinition(uint id)
        {
            PowerUpDefinition def;
            if (_definitionDictionary.TryGetValue(id, out def))
            {
                return def;
            }
            return null;
        }

        internal void RegisterPowerUp(int id, PowerUpInstance powerUp)
        {
            // Indexer assignment replaces any instance stored under the same id without despawning
            // it.
            _powerUpDictionary[id] = powerUp;
        }

        internal void UnregisterPowerUp(int id)
        {
            // Despawn is deferred. If the same id is registered again before the next Tick, that
            // new instance is the one removed.
            _powerUpsToDespawn.Add(id);
        }

        public void Tick(float deltaSec)
        {
            foreach (int id in _powerUpsToDespawn)
            {
                // Skips ids that were never registered or were already despawned this tick.
                PowerUpInstance instance;
                if (!_powerUpDictionary.TryGetValue(id, out instance))
                {
                    continue;
                }
                instance.Despawn();
                _powerUpDictionary.Remove(id);
            }
            // Cleared after processing, so each id is handled in one tick only.
            _powerUpsToDespawn.Clear();

            // Runs after removals, so instances despawned this tick are not ticked.
            foreach (var instance in _powerUpDictionary.Values)
            {
                instance.OnTick(deltaSec);
            }
        }

        internal void MarkDatabaseInitialized()
        {
            definitionDatabaseInitialized = true;
            Console.SystemLog("Power up database marked as initialized");
        }

        /// <summary>
        /// Exceptions from subscribers are logged instead of propagating to the caller; the event
        /// receives the definition first and the player second.
        /// </summary>
        internal void InvokePowerUpPickedUp(int pickingPlayer, PowerUpDefinition definition, float expiresAt)
        {
            try
            {
                OnPowerUpPickedUp?.Invoke(definition, pickingPlayer, expiresAt);
            }
            catch (System.Exception e)
            {
                Console.LogError(e);
            }
        }
    }
}
