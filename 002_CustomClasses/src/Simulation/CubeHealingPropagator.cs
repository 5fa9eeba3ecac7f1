using System.Collections.Generic;
using CustomClasses.Simulation;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Keeps, per robot or tower (combined key), the cubes that are damaged and the cubes that were
    /// destroyed, and shares out heal points over the damaged ones. A cube never gets more than it
    /// lacks of its total health.
    /// </summary>
    internal sealed class CubeHealingPropagator
    {
        [Inject(true)] internal LivePlayersContainer livePlayersContainer { private get; set; }
        [Inject(true)] internal MachinesContainer machinesContainer { private get; set; }
        [Inject(true)] internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }

        readonly Dictionary<int, HashSet<InstantiatedCube>> _damagedCubes = new Dictionary<int, HashSet<InstantiatedCube>>();
        readonly Dictionary<int, FasterList<InstantiatedCube>> _destroyedCubes = new Dictionary<int, FasterList<InstantiatedCube>>();

        public void UpdateCurableCubesOnDestroy(FasterList<InstantiatedCube> destroyedCubes, FasterList<InstantiatedCube> damagedCubes, TargetType targetType, int hitPlayerId, int machineId)
        {
            int key = LookupKey.GetCombinedKey(targetType, hitPlayerId, machineId);
            HashSet<InstantiatedCube> damaged = GetDamaged(key);
            FasterList<InstantiatedCube> destroyed = GetCurableCubes(key);

            for (int i = 0; i < damagedCubes.Count; i++)
                damaged.Add(damagedCubes[i]);

            for (int i = 0; i < destroyedCubes.Count; i++)
            {
                damaged.Remove(destroyedCubes[i]);
                if (!destroyed.Contains(destroyedCubes[i]))
                    destroyed.Add(destroyedCubes[i]);
            }
        }

        /// <summary>
        /// Cubes that left with a teleport are gone for good, so they are no longer curable.
        /// </summary>
        public void UpdateCurableCubesOnTeleportOut(FasterList<InstantiatedCube> destroyedCubes, TargetType targetType, int hitPlayerId)
        {
            int key = GetActiveKey(targetType, hitPlayerId);
            HashSet<InstantiatedCube> damaged = GetDamaged(key);
            FasterList<InstantiatedCube> destroyed = GetCurableCubes(key);

            for (int i = 0; i < destroyedCubes.Count; i++)
            {
                damaged.Remove(destroyedCubes[i]);
                destroyed.Remove(destroyedCubes[i]);
            }
        }

        /// <summary>
        /// The destroyed cubes of a robot or tower, waiting to be respawned.
        /// </summary>
        public FasterList<InstantiatedCube> GetCurableCubes(int combinedKey)
        {
            FasterList<InstantiatedCube> cubes;
            if (!_destroyedCubes.TryGetValue(combinedKey, out cubes))
            {
                cubes = new FasterList<InstantiatedCube>();
                _destroyedCubes.Add(combinedKey, cubes);
            }
            return cubes;
        }

        public bool PlayerCanBeHealed(TargetType targetType, int id)
        {
            if (targetType == TargetType.Player && !livePlayersContainer.IsPlayerAlive(targetType, id))
                return false;

            int key = GetActiveKey(targetType, id);
            HashSet<InstantiatedCube> damaged;
            if (_damagedCubes.TryGetValue(key, out damaged))
            {
                foreach (InstantiatedCube cube in damaged)
                    if (cube.health < cube.totalHealth)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Heals the aimed cube first. What it cannot take goes to the robot's other damaged cubes
        /// when the beam is auto-aiming.
        /// </summary>
        public void ComputeProposedHeal(TargetType targetType, int playerId, InstantiatedCube target, int healing, ref Dictionary<InstantiatedCube, int> proposedResult, bool autoAim)
        {
            int left = ProposeForCube(target, healing, proposedResult);
            if (autoAim && left > 0)
                Spread(GetActiveKey(targetType, playerId), left, proposedResult);
        }

        public void ComputeProposedAuraHeal(TargetType targetType, int playerId, int totalHealing, ref Dictionary<InstantiatedCube, int> proposedResult)
        {
            Spread(GetActiveKey(targetType, playerId), totalHealing, proposedResult);
        }

        public void ComputeProposedFusionShieldHeal(TargetType targetType, int playerId, int totalHealing, ref Dictionary<InstantiatedCube, int> proposedResult)
        {
            Spread(GetActiveKey(targetType, playerId), totalHealing, proposedResult);
        }

        /// <summary>
        /// The group holds each proposed cube with its heal points.
        /// </summary>
        public DestructionGroup GenerateHealingGroup(int playerId, Dictionary<InstantiatedCube, int> proposedResult)
        {
            DestructionGroup group = new DestructionGroup();
            group.targetType = TargetType.Player;
            group.RB = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, playerId);
            foreach (KeyValuePair<InstantiatedCube, int> pair in proposedResult)
                if (pair.Value > 0)
                    group.cubes[pair.Key] = pair.Value;
            return group;
        }

        /// <summary>
        /// Appends one entry per healed cube; the list is not cleared first.
        /// </summary>
        public void GenerateHealingGroupHitInfo(int playerId, DestructionGroup group, ref List<HitCubeInfo> healedCubes)
        {
            foreach (KeyValuePair<InstantiatedCube, int> pair in group.cubes)
            {
                HitCubeInfo info = new HitCubeInfo();
                info.gridLoc = pair.Key.gridPos;
                info.damage = pair.Value;
                info.destroyed = false;
                info.machineOwner = playerId;
                healedCubes.Add(info);
            }
        }

        /// <summary>
        /// A heal reported by the server for one cube; null when there is no cube or nothing to heal.
        /// </summary>
        public DestructionGroup GenerateRemoteHealingDataForHit(int hitPlayerId, InstantiatedCube cube, int healing, bool destroyed, int shooterId)
        {
            if (cube == null || healing <= 0)
                return null;

            DestructionGroup group = new DestructionGroup();
            group.targetType = TargetType.Player;
            group.RB = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, hitPlayerId);
            group.cubes[cube] = healing;
            return group;
        }

        void Spread(int key, int healing, Dictionary<InstantiatedCube, int> proposedResult)
        {
            HashSet<InstantiatedCube> damaged;
            if (!_damagedCubes.TryGetValue(key, out damaged))
                return;

            foreach (InstantiatedCube cube in damaged)
            {
                if (healing <= 0)
                    break;
                healing = ProposeForCube(cube, healing, proposedResult);
            }
        }

        /// <summary>
        /// Returns the heal points the cube could not take.
        /// </summary>
        static int ProposeForCube(InstantiatedCube cube, int healing, Dictionary<InstantiatedCube, int> proposedResult)
        {
            if (cube == null || cube.isDestroyed)
                return healing;

            int proposed;
            proposedResult.TryGetValue(cube, out proposed);
            int missing = Mathf.Max(0, cube.totalHealth - cube.health - proposed);
            int given = Mathf.Min(missing, healing);
            if (given > 0)
                proposedResult[cube] = proposed + given;
            return healing - given;
        }

        int GetActiveKey(TargetType targetType, int id)
        {
            int machineId = targetType == TargetType.Player ? machinesContainer.GetActiveMachineId(targetType, id) : 0;
            return LookupKey.GetCombinedKey(targetType, id, machineId);
        }

        HashSet<InstantiatedCube> GetDamaged(int key)
        {
            HashSet<InstantiatedCube> cubes;
            if (!_damagedCubes.TryGetValue(key, out cubes))
            {
                cubes = new HashSet<InstantiatedCube>();
                _damagedCubes.Add(key, cubes);
            }
            return cubes;
        }
    }
}
