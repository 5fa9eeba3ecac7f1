/*
 * Builds a table of weapon stats for a machine, keyed by each weapon's grid location.
 * GenerateWeaponList looks up the category of each cube, gets the matching simulation prefab
 * through the per-type prefab cache, and reads stats from the first weapon component found on it.
 * The injected catalog, rating data and machine manager must be set before any method runs. Two
 * helpers fetch a weapon component through a component cache and find a player's weapon object by
 * grid key.
 */
using Svelto.IoC;
using UnityEngine;
using System.Collections.Generic;
using Simulation;
using System;
using Random = UnityEngine.Random;

internal class WeaponListUtility
{
    /// <summary>
    /// Maps each cube type to its simulation prefab, so the catalog and CubeInstance lookups happen
    /// once per type.
    /// </summary>
    Dictionary<CubeTypeID, GameObject> _prefabCache = new Dictionary<CubeTypeID, GameObject>();
    private readonly ComponentCache _weaponCache = new ComponentCache(ComponentCacheType.GetComponentInChildren);

    [Inject(true)]
    public CubeCatalog cubeCatalog { private get; set; }

    [Inject(true)]
    public CubeRatingData cubeData { private get; set; }

    [Inject(true)]
    public NetworkMachineManager machineManager { private get; set; }

    [Inject(true)]
    public LivePlayersContainer livePlayers { private get; set; }

    /// <summary>
    /// The result holds one entry per weapon cube in the model; non-weapon cubes are skipped. The
    /// dictionary is new on every call and is not cached.
    /// </summary>
    public Dictionary<uint, InstantiatedWeapon> GenerateWeaponList(MachineModel model)
    {
          Dictionary<uint, InstantiatedWeapon> weaponsInfo = new Dictionary<uint, InstantiatedWeapon>();

        for (int i = 0; i < model.DTO.Count; i++)
        {
            CubeData cube = model.DTO[i];

            InstantiatedWeapon stat = null;

            WeaponCategory category = InstantiatedWeapon.GetWeaponType(cube.iID, cubeCatalog);
            if (category != WeaponCategory.None)
            {
                // Only weapon cubes reach this point, so the prefab lookup never runs for plain
                // cubes.
                GameObject simWeaponGameObj = GetSimulationPrefab((CubeTypeID)cube.iID);
                switch (category)
                {
                    case WeaponCategory.LaserCannon:
                        // Passing true includes inactive children. Only the first component found
                        // supplies the stats, and an empty array would throw.
                        InstantProjectileWeapon[] projectileWeapons = simWeaponGameObj.GetComponentsInChildren<InstantProjectileWeapon>(true);
                        InstantProjectileWeapon tempWep = projectileWeapons[0];
                        stat = new InstantiatedLaser(tempWep.WeaponStats.ProjectileRange, tempWep.WeaponStats.DamageInflicted);
                        break;
                    case WeaponCategory.NanoBeam:
                        Simulation.NanoBeam[] nanos = simWeaponGameObj.GetComponentsInChildren<Simulation.NanoBeam>(true);
                        Simulation.NanoBeam tempNano = nanos[0];
                        // A nano beam uses beam damage and heal per second, not the weapon's flat
                        // damage.
                        stat = new InstantiatedNanoBeam(tempNano.WeaponStats.ProjectileRange, tempNano.beamStats.damagePerSecond, tempNano.beamStats.healPerSecond);
                        break;
                    case WeaponCategory.PlasmaCannon:
                        PlasmaCannon[] plasmaWeapons = simWeaponGameObj.GetComponentsInChildren<PlasmaCannon>(true);
                        PlasmaCannon tempPlasmaWep = plasmaWeapons[0];
                        // Plasma stats come from the cannon's own max range, max time and radius,
                        // with only speed and damage taken from WeaponStats.
                        stat = new InstantiatedPlasmaCannon(tempPlasmaWep.WeaponStats.ProjectileSpeed,
                                                            tempPlasmaWep.maxRange,
                                                            tempPlasmaWep.maxTime,
                                                            tempPlasmaWep.explosionRadius,
                                                            tempPlasmaWep.WeaponStats.DamageInflicted);

                        break;
                    case WeaponCategory.TeslaRam:
                        Simulation.CubeTeslaRam[] ramWeapons = simWeaponGameObj.GetComponentsInChildren<Simulation.CubeTeslaRam>(true);
                        Simulation.CubeTeslaRam teslaRam = ramWeapons[0];
                        // A Tesla ram records damage only, with no range.
                        stat = new InstantiatedTeslaRam(teslaRam.damage);
                        break;
                    case WeaponCategory.RailGun:
                        RailGun[] railWeapons = simWeaponGameObj.GetComponentsInChildren<RailGun>(true);
                        RailGun tempRailGun = railWeapons[0];
                        stat = new InstantiatedRailGun(tempRailGun.WeaponStats.ProjectileRange,
                                                       tempRailGun.WeaponStats.DamageInflicted);
                        break;
                }
                // Any category without a case above leaves stat null, so that cube is left out of
                // the table.
                if (stat != null)
                {
                    CubeTypeData cubeTypeData = cubeCatalog.CubeTypeDataOf((CubeTypeID)cube.iID);
                    // The megabot flag comes from the rating data for this cube's type.
                    stat.isMegaBot = cubeData.IsMegabot(cubeTypeData.cubeData.cubeType);
                    // Add throws if two weapon cubes share a grid key.
                    weaponsInfo.Add(cube.gridLocation.GridKey(), stat);
                }
            }
        }
        return weaponsInfo;
    }

    /// <summary>
    /// Follows the catalog prefab to its CubeInstance, whose simulationCube is the object the stats
    /// are read from, and caches that object by type.
    /// </summary>
    GameObject GetSimulationPrefab(CubeTypeID cubeTypeId)
    {
        if (_prefabCache.ContainsKey(cubeTypeId))
        {
            return _prefabCache[cubeTypeId];
        }
        GameObject holoPrefab = cubeCatalog.CubeTypeDataOf(cubeTypeId).prefab;
        CubeInstance ci = holoPrefab.GetComponent<CubeInstance>();
        GameObject simPrefab = ci.simulationCube;
        _prefabCache.Add(cubeTypeId, simPrefab);
        return simPrefab;
    }

    internal T GetComponentFromWeapon<T>(GameObject gobj) where T : MonoBehaviour
    {
        // Lookups go through a ComponentCache built in GetComponentInChildren mode, so T may be
        // found on a child of gobj.
        return this._weaponCache.Get<T>(gobj);
    }
    internal GameObject GetWeaponGameObject(Byte3 gridKey, int playerId)
    {
        // Gets the player's machine map and returns the game object of the cell at the given grid
        // key.
        IMachineMap machineMap = machineManager.GetMachineMap(TargetType.Player, playerId);
        MachineCell cell = machineMap.GetCellAt(gridKey);
        return cell.gameObject;
    }
}
