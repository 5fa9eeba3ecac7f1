/*
 * Obsolete contract for spawn-in, spawn-out and kill events plus a kill report method; every use
 * of it draws a compiler warning.
 */
using System;

[Obsolete]
internal interface IBattleEventStreamManager
{
    event Action<int> OnPlayerSpawnedIn;
    event Action<int, string> OnPlayerSpawnedOut;
    event Action<int, int> OnPlayerWasKilledBy;
    void PlayerWasKilledBy(int player, int shooter);
}
