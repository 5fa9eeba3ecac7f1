using System;
using Svelto.Context;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// Feeds the battle event stream: spawns and leaves of every player, kills confirmed by the
    /// server, and free text lines shown for a given time.
    /// </summary>
    [Obsolete]
    internal sealed class BattleEventStreamManager : IWaitForFrameworkDestruction, IInitialize, IBattleEventStreamManager
    {
        [Inject(true)]
        public MachineSpawnDispatcher machineDispatcher { private get; set; }

        public event Action<int> OnPlayerSpawnedIn = delegate { };
        public event Action<int, string> OnPlayerSpawnedOut = delegate { };
        public event Action<int, int> OnPlayerWasKilledBy = delegate { };
        public event Action<string, float> OnLineAdded = delegate { };

        public void OnDependenciesInjected()
        {
            machineDispatcher.onSpawnedIn += PlayerSpawnedIn;
            machineDispatcher.onSpawnedOut += PlayerSpawnedOut;
        }

        public void OnFrameworkDestroyed()
        {
            machineDispatcher.onSpawnedIn -= PlayerSpawnedIn;
            machineDispatcher.onSpawnedOut -= PlayerSpawnedOut;
        }

        public void PlayerWasKilledBy(int player, int shooter)
        {
            OnPlayerWasKilledBy(player, shooter);
        }

        public void AddLine(string text, float duration)
        {
            OnLineAdded(text, duration);
        }

        void PlayerSpawnedIn(SpawnInParamaters paramaters)
        {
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
    }
}
