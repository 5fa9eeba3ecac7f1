/*
 * Turns a batch of allied player ids and a heal duration into cube heal results and sends them to
 * the server as one heal aura request. For each player it scales healingPerSecond by the time and
 * a clamped crit multiplier, then asks the injected healing propagator for proposed heals, a
 * healing group and its hit info, keeping a copy of the hits per player. The shared scratch
 * buffers are cleared after every player. When any player got hits, one unreliable request goes
 * out carrying a wrapping tick counter and the local player id.
 */
using System;
using System.Linq;
using Svelto.Command;
using Svelto.DataStructures;
using Svelto.IoC;

namespace CustomClasses
{
    class HealAuraHealer
    {
        /// <summary>
        /// Seconds between heals, compared against the manager's accumulated timer.
        /// </summary>
        internal const float HEAL_INTERVAL = 0.3333f;
        
        [Inject(true)]
        INetworkEventManagerClient networkEventManager { get; set; }
        [Inject(true)]
        ICommandFactory commandFactory { get; set; }
        [Inject(true)]
        PlayerTeamsContainer teamsContainer { get; set; }
        [Inject(true)]
        CritHealContainer critHeal { get; set; }
        
        [Inject(true)]
        global::Simulation.CubeHealingPropagator healingPropagator { get; set; }

        internal int healTick;
        internal uint healingPerSecond = 20000;

        System.Collections.Generic.Dictionary<InstantiatedCube, int> _proposedResult =
            new System.Collections.Generic.Dictionary<InstantiatedCube, int>();

        System.Collections.Generic.List<HitCubeInfo> _healedCubes = new System.Collections.Generic.List<HitCubeInfo>();

        internal void SubmitHealablePlayers(FasterList<int> playerIds, float timeHealed)
        {
            try
            {
                ComputeHealedCubes(playerIds, timeHealed);
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }
        }

        readonly System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<HitCubeInfo>>
            _perPlayerHealedCubesDict =
                new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<HitCubeInfo>>();

        void ComputeHealedCubes(FasterList<int> playerIds, float timeHealed)
        {
            for (var i = 0; i < playerIds.Count; i++)
            {
                var playerId = playerIds[i];
                // An error for one player is logged and the loop moves on; the scratch buffers are
                // still cleared below.
                try
                {
                    // The crit multiplier is held between 0.98 and 1.2.
                    var critMultiplier = UnityEngine.Mathf.Clamp(critHeal.GetMultiplier(playerId), 0.98f, 1.2f);
                    // Example: 20000 per second over 0.34 s with multiplier 1.0 gives
                    // CeilToInt(6800) = 6800.
                    var total = UnityEngine.Mathf.CeilToInt(healingPerSecond * timeHealed * critMultiplier);
                    healingPropagator.ComputeProposedAuraHeal(TargetType.Player, playerId, total, ref _proposedResult);
                    var group = healingPropagator.GenerateHealingGroup(playerId, _proposedResult);
                    if (group.cubes.Count > 0)
                    {
                        healingPropagator.GenerateHealingGroupHitInfo(playerId, group, ref _healedCubes);
                    }

                    if (_healedCubes.Count > 0)
                    {
                        // ToList copies the hits because _healedCubes is cleared and reused for
                        // the next player.
                        _perPlayerHealedCubesDict[playerId] = _healedCubes.ToList();
                    }
                }
                catch (Exception e)
                {
                    Utility.Console.LogError(e);
                }

                _proposedResult.Clear();
                _healedCubes.Clear();
            }

            if (_perPlayerHealedCubesDict.Count > 0)
            {
                var cubeDependency = new HealAuraHealingDependency(healTick, teamsContainer.localPlayerId,
                    _perPlayerHealedCubesDict);
                networkEventManager.SendEventToServer(NetworkEvents.NetworkEvent.HealAuraHealRequest, cubeDependency,
                    Riptide.MessageSendMode.Unreliable);
                _perPlayerHealedCubesDict.Clear();
                healTick++;
                // The counter stays in 0..254: incrementing from 254 gives 255, which wraps to 0.
                healTick %= 255;
            }
        }
    }
}
