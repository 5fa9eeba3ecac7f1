using System;
using System.Collections.Generic;

namespace Simulation
{
    /// <summary>
    /// One stage of the single-player bot waves: the bots it may spawn, and how many robot points
    /// must be spawned before the spawner moves on to the next stage (0 means never).
    /// </summary>
    [Serializable]
    public sealed class AISpawnLevel
    {
        public List<AIBot> SpawnableAI = new List<AIBot>();
        public int NumRPsToNextSpawnLevel;
    }
}
