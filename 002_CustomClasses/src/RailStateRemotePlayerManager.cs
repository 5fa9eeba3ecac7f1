/*
 * Ticked manager whose register, reloading, charging and tick methods all have empty bodies, so
 * calling them has no effect.
 */
using System;
using CustomClasses.Simulation;
using Framework.Tick;
using UnityEngine;

[Obsolete("Currently not used as of RailStateGraphicsV2")]
sealed class RailStateRemotePlayerManager : ITickable
{
    public void RegisterFireTimingManager(Simulation.RailGunWeaponManager fireTimingManager, int playerId)
    {
    }

    public void Reloading(int playerId)
    {

    }

    public void Tick(float deltaTime)
    {

    }

    public void RailGunCharging(int playerId, InternalRailGun railGun)
    {

    }
}
