/*
 * Contract for spreading a hit's damage over a machine's cubes and packaging the outcome as
 * destruction groups. ComputeProposedDamage fills a cube-to-damage dictionary supplied by the
 * caller. GenerateDestructionGroup turns such a dictionary into a DestructionGroup, and
 * GetProposedDamage takes the same hit inputs and returns a group directly.
 * GenerateDestructionGroupHitInfo adds per-cube hit details to a list, while remote hits pass an
 * already decided damage, destroyed flag, timestamp and shooter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Simulation
{
    interface ICubeDamagePropagator
    {
        event Action<int, InstantiatedCube, ShieldDamageDependency> BeforeApplyDamageToPlayer;

        DestructionGroup GetProposedDamage(int hitPlayerId, InstantiatedCube target, int damage, float damageRatioToChassis, float damageRatioConducted, float electronivity,
                                           float protoniumDamageScale, IMachineMap machineMap, Rigidbody origRB, TargetType targetType);

        DestructionGroup GenerateDestructionGroup(Dictionary<InstantiatedCube, int> proposedResult, Rigidbody origRB, int hitPlayerId, TargetType targetType);

        DestructionGroup GenerateRemoteDestructionDataForHit(int hitPlayerId, InstantiatedCube target, int damage, bool destroyed,
                                                             float timestamp, int shooterId, Rigidbody origRB, TargetType targetType);

        /// <summary>
        /// destroyedCubes is passed by ref, so an implementation may replace the caller's list as
        /// well as add to it.
        /// </summary>
        void GenerateDestructionGroupHitInfo(int hitPlayerId, DestructionGroup destructionGroup, ref List<HitCubeInfo> destroyedCubes,
                                             IMachineMap machineMap);

        /// <summary>
        /// proposedResult is passed by ref, so the caller's dictionary variable may be reassigned
        /// as well as filled.
        /// </summary>
        void ComputeProposedDamage(int hitPlayerId, InstantiatedCube target, int damage, float damageRatioToChassis, float damageRatioConducted,
                                   float electronivity, float protoniumDamageScale, IMachineMap machineMap,
                                   ref Dictionary<InstantiatedCube, int> proposedResult, TargetType targetType);
    }
}
