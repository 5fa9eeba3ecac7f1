/*
 * Turns lists of remote cube hits into DestructionGroup entries keyed by machine owner, with one
 * path for damage and one for healing. ParseDestroyedData and ParseHealedData walk the hits and
 * skip owners not reported alive. Each remaining hit goes to a private parser, which asks the
 * injected damage or healing propagator for a group and merges it into the caller's dictionary.
 * The dictionary is filled in place, so groups already in it from earlier hits or calls are
 * extended rather than replaced. A failure on one hit is logged, and the loop goes on to the next.
 */
using System;
using System.Collections.Generic;
using CustomClasses.Simulation;
using Svelto.IoC;
using Utility;
using UnityEngine;

namespace Simulation
{
    internal sealed class HitCubesParser
    {
        [Inject(true)] internal ICubeDamagePropagator damagePropagator { private get; set; }
        [Inject(true)] internal CubeHealingPropagator healingPropagator { private get; set; }
        [Inject(true)] internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }
        [Inject(true)] internal LivePlayersContainer livePlayersContainer { private get; set; }
        [Inject(true)] internal NetworkMachineManager machineManager { private get; set; }
        [Inject(true)] internal MachinesContainer machineContainer { private get; set; }

        /// <summary>
        /// For each owner, the active machine id, machine map and rigidbody are looked up once per
        /// call and reused for that owner's later hits. For example, hits from owners 3, 3 and 5
        /// cause two sets of lookups. The cache lives only for this call.
        /// </summary>
        public void ParseDestroyedData(Dictionary<int, DestructionGroup> perPlayerDestructionGroup, TargetType type, float timestamp, int shooterId, List<HitCubeInfo> hitCubes)
        {
            var machineCache = new Dictionary<int, PlayerHitData>();

            for (int i = hitCubes.Count, k = 0; k < i; k++)
            {
                HitCubeInfo cubeHit = hitCubes[k];

                try
                {
                    // Hits on owners that are not alive are dropped before any lookup or cache
                    // entry.
                    if (livePlayersContainer.IsPlayerAlive(type, cubeHit.machineOwner))
                    {
                        int machineId;
                        IMachineMap machineMap;
                        Rigidbody rigidBodyData;

                        if (machineCache.TryGetValue(cubeHit.machineOwner, out PlayerHitData cachedData))
                        {
                            machineId = cachedData.machineId;
                            machineMap = cachedData.machineMap;
                            rigidBodyData = cachedData.rigidBodyData;
                        }
                        else
                        {
                            machineId = machineContainer.GetActiveMachineId(type, cubeHit.machineOwner);
                            machineMap = machineManager.GetMachineMap(type, cubeHit.machineOwner, machineId);
                            rigidBodyData = rigidbodyDataContainer.GetRigidBodyData(type, cubeHit.machineOwner, machineId);

                            // Cache the retrieved data for future use
                            machineCache[cubeHit.machineOwner] = new PlayerHitData(machineId, machineMap, rigidBodyData);
                        }

                        // Parse the cube hit using the cached or newly retrieved data
                        ParseCubeHit(cubeHit, ref perPlayerDestructionGroup, timestamp, shooterId, machineMap, rigidBodyData, type);
                    }
                }
                catch (Exception exc)
                {
                    // Catching inside the loop keeps one failing hit from stopping the rest of the
                    // list.
                    Utility.Console.LogError(exc);
                }
            }
        }

        // Helper class to store player-specific hit data
        private class PlayerHitData
        {
            /// <summary>
            /// Holds the lookup results for one owner during a single ParseDestroyedData call.
            /// </summary>
            public int machineId;
            public IMachineMap machineMap;
            public Rigidbody rigidBodyData;

            public PlayerHitData(int machineId, IMachineMap machineMap, Rigidbody rigidBodyData)
            {
                this.machineId = machineId;
                this.machineMap = machineMap;
                this.rigidBodyData = rigidBodyData;
            }
        }

        /// <summary>
        /// Always treats owners as players and does no per-owner caching, so the machine map is
        /// fetched again for every hit.
        /// </summary>
        public void ParseHealedData(Dictionary<int, DestructionGroup> perPlayerDestructionGroup, int shooterId, List<HitCubeInfo> hitCubes)
        {
            for (int i = hitCubes.Count, k = 0; k < i; k++)
            {
                HitCubeInfo cubeHit = hitCubes[k];
                try
                {
                    if (livePlayersContainer.IsPlayerAlive(TargetType.Player, cubeHit.machineOwner))
                    {
                        ParseCubeHealed(cubeHit, ref perPlayerDestructionGroup, shooterId);
                    }
                }
                catch (Exception exc)
                {
                    Utility.Console.LogError(exc);
                }
            }
        }

        private void ParseCubeHit(HitCubeInfo cubeHit, ref Dictionary<int, DestructionGroup> perPlayerDestructionGroup, float timestamp, int shooterId, IMachineMap machineMap, Rigidbody rigidbody, TargetType type)
        {
            MachineCell damagedCell = machineMap.GetCellAt(cubeHit.gridLoc);

            // A cell that is already destroyed produces no group, so repeated hits on it add
            // nothing.
            if (damagedCell.info.isDestroyed)
                return;

            DestructionGroup destructionGroup = damagePropagator.GenerateRemoteDestructionDataForHit(cubeHit.machineOwner, damagedCell.info, cubeHit.damage, cubeHit.destroyed,
                timestamp, shooterId, rigidbody, type);

            if (perPlayerDestructionGroup.TryGetValue(cubeHit.machineOwner, out DestructionGroup localDestructionGroup))
            {
                foreach (KeyValuePair<InstantiatedCube, int> pair in destructionGroup.cubes)
                {
                    // A cube already in the group takes this hit's value, and the rest of this
                    // hit's cubes are still merged.
                    localDestructionGroup.cubes[pair.Key] = pair.Value;
                }
            }
            else
            {
                // The first group for an owner is stored as the propagator returned it, and later
                // hits for that owner merge into it.
                perPlayerDestructionGroup.Add(cubeHit.machineOwner, destructionGroup);
            }
        }

        private void ParseCubeHealed(HitCubeInfo cubeHit, ref Dictionary<int, DestructionGroup> perPlayerDestructionGroup, int shooterId)
        {
            // Uses the overload without a machine id, unlike the damage path, which passes the
            // owner's active machine id.
            IMachineMap machineMap = machineManager.GetMachineMap(TargetType.Player, cubeHit.machineOwner);

            MachineCell damagedCell = machineMap.GetCellAt(cubeHit.gridLoc);

            // Null from the propagator means nothing is recorded for this hit.
            DestructionGroup destructionData = healingPropagator.GenerateRemoteHealingDataForHit(cubeHit.machineOwner, damagedCell.info, cubeHit.damage, cubeHit.destroyed, shooterId);

            if (destructionData != null)
            {
                if (perPlayerDestructionGroup.TryGetValue(cubeHit.machineOwner, out DestructionGroup localDestructionGroup))
                {
                    foreach (KeyValuePair<InstantiatedCube, int> pair in destructionData.cubes)
                    {
                        // Unlike the damage merge, Add throws when a cube is already in the
                        // owner's group. The exception reaches the catch in ParseHealedData, which
                        // logs it. Cubes added before the throw stay in the group, and the rest of
                        // this hit's cubes are skipped.
                        localDestructionGroup.cubes.Add(pair.Key, pair.Value);
                    }
                }
                else
                {
                    perPlayerDestructionGroup.Add(cubeHit.machineOwner, destructionData);
                }
            }
        }
    }
}
