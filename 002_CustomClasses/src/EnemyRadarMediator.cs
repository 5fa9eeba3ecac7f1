/*
 * Relays radar lifecycle and range notifications: each public method raises one matching event
 * with the same arguments. The events start with empty delegates, so raising them without
 * subscribers does nothing, and Tick has no body.
 */
using System;

using Simulation;

using UnityEngine;

internal class EnemyRadarMediator : Framework.Tick.ITickable
{
    public void Add(int playerId, CubeEnemyRadar enemyRadar)
    {
        OnEnemyRadarCreated(playerId, enemyRadar);
    }


    public void Remove(int playerId, bool isOnMyTeam, CubeEnemyRadar enemyRadar)
    {
        OnEnemyRadarDestroyed(playerId, isOnMyTeam, enemyRadar);
    }


    public void PlayerEnteredRange(int playerId, CubeEnemyRadar enemyRadar)
    {
        OnRangeEnter(playerId, enemyRadar);
    }


    public void PlayerExitedRange(int playerId, CubeEnemyRadar enemyRadar)
    {
        OnRangeExit(playerId, enemyRadar);
    }


    public void Tick(float deltaSec)
    {
    }

    /// <summary>
    /// Every handler added with += receives each call, in the order it was added.
    /// </summary>
    public event Action<int, CubeEnemyRadar> OnEnemyRadarCreated = delegate { };

    public event Action<int, bool, CubeEnemyRadar> OnEnemyRadarDestroyed = delegate { };

    public event Action<int, CubeEnemyRadar> OnRangeEnter = delegate { };

    public event Action<int, CubeEnemyRadar> OnRangeExit = delegate { };
}
