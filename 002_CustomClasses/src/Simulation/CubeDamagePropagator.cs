using System;
using System.Collections.Generic;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Works out what a hit does to a robot, base or tower. The proposed result maps each cube to
    /// the health it would have left, 0 meaning destroyed. Damage the hit cube cannot take, plus the
    /// conducted and chassis shares, is split over its live neighbours. Health only changes when
    /// the server confirms a hit through GenerateRemoteDestructionDataForHit; until then the damage
    /// sent is kept as the cube's pending damage.
    /// </summary>
    internal sealed class CubeDamagePropagator : ICubeDamagePropagator
    {
        public event Action<int, InstantiatedCube, ShieldDamageDependency> BeforeApplyDamageToPlayer = delegate { };

        /// <summary>
        /// Cube type ids whose damage taken is lowered by the owner's overclock level.
        /// </summary>
        internal static readonly HashSet<uint> OverlockableDamageResistantCubes = new HashSet<uint>();

        static readonly int[,] NEIGHBOURS = { { 1, 0, 0 }, { -1, 0, 0 }, { 0, 1, 0 }, { 0, -1, 0 }, { 0, 0, 1 }, { 0, 0, -1 } };

        readonly List<InstantiatedCube> _neighbours = new List<InstantiatedCube>(6);

        public DestructionGroup GetProposedDamage(int hitPlayerId, InstantiatedCube target, int damage, float damageRatioToChassis, float damageRatioConducted, float electronivity,
                                                  float protoniumDamageScale, IMachineMap machineMap, Rigidbody origRB, TargetType targetType)
        {
            Dictionary<InstantiatedCube, int> proposedResult = new Dictionary<InstantiatedCube, int>();
            ComputeProposedDamage(hitPlayerId, target, damage, damageRatioToChassis, damageRatioConducted, electronivity, protoniumDamageScale, machineMap, ref proposedResult, targetType);
            return GenerateDestructionGroup(proposedResult, origRB, hitPlayerId, targetType);
        }

        public void ComputeProposedDamage(int hitPlayerId, InstantiatedCube target, int damage, float damageRatioToChassis, float damageRatioConducted,
                                          float electronivity, float protoniumDamageScale, IMachineMap machineMap,
                                          ref Dictionary<InstantiatedCube, int> proposedResult, TargetType targetType)
        {
            if (target == null || target.isDestroyed || damage <= 0)
                return;

            // Bases and towers are made of protonium, which takes its own share of the damage.
            if (targetType == TargetType.TeamBase || targetType == TargetType.FusionTower)
                damage = Mathf.FloorToInt(damage * protoniumDamageScale);

            int left = ApplyToCube(hitPlayerId, target, damage, proposedResult, targetType);

            int spread = left + Mathf.FloorToInt(damage * (damageRatioConducted + damageRatioToChassis));
            if (spread <= 0 || machineMap == null)
                return;

            FindLiveNeighbours(target, machineMap, proposedResult);
            if (_neighbours.Count == 0)
                return;

            int share = Mathf.Max(1, spread / _neighbours.Count);
            for (int i = 0; i < _neighbours.Count; i++)
                ApplyToCube(hitPlayerId, _neighbours[i], share, proposedResult, targetType);
        }

        public DestructionGroup GenerateDestructionGroup(Dictionary<InstantiatedCube, int> proposedResult, Rigidbody origRB, int hitPlayerId, TargetType targetType)
        {
            DestructionGroup group = new DestructionGroup();
            group.targetType = targetType;
            group.RB = origRB;
            foreach (KeyValuePair<InstantiatedCube, int> pair in proposedResult)
                group.cubes[pair.Key] = pair.Value;
            return group;
        }

        public void GenerateDestructionGroupHitInfo(int hitPlayerId, DestructionGroup destructionGroup, ref List<HitCubeInfo> destroyedCubes, IMachineMap machineMap)
        {
            foreach (KeyValuePair<InstantiatedCube, int> pair in destructionGroup.cubes)
            {
                InstantiatedCube cube = pair.Key;
                int damage = cube.health - cube.pendingDamage - pair.Value;
                if (damage <= 0)
                    continue;

                HitCubeInfo info = new HitCubeInfo();
                info.gridLoc = cube.gridPos;
                info.damage = damage;
                info.destroyed = pair.Value == 0;
                info.machineOwner = hitPlayerId;
                destroyedCubes.Add(info);

                cube.pendingDamage += damage;
            }
        }

        public DestructionGroup GenerateRemoteDestructionDataForHit(int hitPlayerId, InstantiatedCube target, int damage, bool destroyed,
                                                                    float timestamp, int shooterId, Rigidbody origRB, TargetType targetType)
        {
            DestructionGroup group = new DestructionGroup();
            group.targetType = targetType;
            group.RB = origRB;
            if (target == null || target.isDestroyed)
                return group;

            target.pendingDamage = Mathf.Max(0, target.pendingDamage - damage);

            int health = destroyed ? 0 : Mathf.Max(1, target.health - damage);
            target.lastDamageApplied = target.health - health;
            target.health = health;
            group.cubes[target] = health;
            return group;
        }

        /// <summary>
        /// Returns the damage the cube could not take.
        /// </summary>
        int ApplyToCube(int hitPlayerId, InstantiatedCube cube, int damage, Dictionary<InstantiatedCube, int> proposedResult, TargetType targetType)
        {
            if (targetType == TargetType.Player && cube.shields > 0)
            {
                ShieldDamageDependency shield = new ShieldDamageDependency(damage);
                BeforeApplyDamageToPlayer(hitPlayerId, cube, shield);
                cube.lastShieldDamageApplied += shield.absorbedDamage;
                damage = shield.damage;
            }

            int health;
            if (!proposedResult.TryGetValue(cube, out health))
                health = Mathf.Max(0, cube.health - cube.pendingDamage);

            int applied = Mathf.Min(health, damage);
            proposedResult[cube] = health - applied;
            return damage - applied;
        }

        void FindLiveNeighbours(InstantiatedCube target, IMachineMap machineMap, Dictionary<InstantiatedCube, int> proposedResult)
        {
            _neighbours.Clear();
            Byte3 pos = target.gridPos;
            for (int i = 0; i < 6; i++)
            {
                int x = pos.x + NEIGHBOURS[i, 0], y = pos.y + NEIGHBOURS[i, 1], z = pos.z + NEIGHBOURS[i, 2];
                if (x < 0 || y < 0 || z < 0 || x > byte.MaxValue || y > byte.MaxValue || z > byte.MaxValue)
                    continue;

                MachineCell cell = machineMap.GetCellAt(new Byte3((byte)x, (byte)y, (byte)z));
                if (cell == null || cell.info == null || cell.info == target || cell.info.isDestroyed)
                    continue;

                int health;
                if (proposedResult.TryGetValue(cell.info, out health) && health == 0)
                    continue;

                if (!_neighbours.Contains(cell.info))
                    _neighbours.Add(cell.info);
            }
        }
    }
}
