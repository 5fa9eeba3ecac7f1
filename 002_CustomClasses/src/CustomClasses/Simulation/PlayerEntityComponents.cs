/*
 * Holds client-side repair zone state and applies weaponry status changes.
 * WeaponryStatusChangeClientCommand copies firing, aim and rotation status from its injected
 * dependency into PlayerWeaponryStatus. RepairZoneManager stores which zone the local player is
 * in, per-zone cooldown expiry times in network time and the damage interruption window, and
 * raises events when these change. RepairZoneHealingManager reads that state every tick to decide
 * whether to compute a heal for the local player's cubes, sending it through
 * HealPlayerCubesInRepairZoneCommand about every 0.33 seconds. It also tells the server once the
 * player's health reaches its maximum.
 */
using System;
using System.Collections.Generic;
using Framework.Tick;
using NetworkEvents;
using Riptide;
using Simulation;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.Simulation
{
    internal sealed class WeaponryStatusChangeClientCommand : ICommand, IInjectableCommand
    {
        private WeaponryStatusChangeDependency _dependency;

        [Inject(true)] private PlayerWeaponryStatus weaponryStatusManager { get; set; }

        public ICommand Inject<T>(T dependency)
        {
            // The dependency is cast with as, so Inject has to run with a
            // WeaponryStatusChangeDependency before Execute reads it.
            _dependency = dependency as WeaponryStatusChangeDependency;
            return this;
        }

        public void Execute()
        {
            var playerId = _dependency.playerId;
            // All three statuses are applied to the same player id, in this order.
            weaponryStatusManager.SetFiringStatus(playerId, _dependency.firingStatus);
            weaponryStatusManager.SetAimStatus(playerId, _dependency.aimStatus);
            weaponryStatusManager.SetRotationStatus(playerId, _dependency.rotationStatus);
        }
    }

    internal class RepairZoneManager
    {
        public event InRepairZoneStateChanged OnRepairZoneStateChanged;
        public event RepairCooldownChanged OnRepairZoneCooldownChanged;
        public event RepairZoneSpawned OnRepairZoneSpawned;

        /// <summary>
        /// True while the time since the local player was last attacked is at most the interruption
        /// window, which is 5 seconds unless SetInterruptionTime changes it. Healing ticks pause
        /// during that time.
        /// </summary>
        public bool PlayerInterrupted => attackedTimes.GetTimePassedSinceLocalPlayerWasAttacked() <=
                                         _damageInterruptionTime;

        [Inject(true)] private PlayerAttackedTimeContainer attackedTimes { set; get; }

        private InRepairZoneState _inState;
        private int _insideRepairZoneId;

        internal void SetState(InRepairZoneState state, int repairZoneId)
        {
            // Events fire only when the state or the zone id actually changes, so repeating the
            // same call is silent.
            if (_inState != state || _insideRepairZoneId != repairZoneId)
            {
                _inState = state;
                _insideRepairZoneId = repairZoneId;
                OnRepairZoneStateChanged?.Invoke(state, repairZoneId);
            }
        }

        internal void SetCooldown(int repairZoneId, double netTimeCooldown)
        {
            // The stored value is the network time at which the cooldown ends, and it overwrites
            // any earlier value for that zone.
            _perZoneCooldowns[repairZoneId] = netTimeCooldown;
            OnRepairZoneCooldownChanged?.Invoke(netTimeCooldown, repairZoneId);
            Utility.Console.Log($"Set repair zone {repairZoneId} cooldown {netTimeCooldown}");
        }

        internal void SetInterruptionTime(float interruptionTime)
        {
            _damageInterruptionTime = interruptionTime;
        }

        internal void InvokeRepairZoneSpawned(RepairZoneSpawn repairZoneSpawn)
        {
            // An exception thrown by a listener is logged here instead of reaching the caller.
            try
            {
                OnRepairZoneSpawned?.Invoke(repairZoneSpawn);
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }
        }

        internal bool CurrentZoneOnCooldown()
        {
            // Negative ids are treated as being in no zone, which is never on cooldown.
            if (_insideRepairZoneId < 0)
                return false;

            var hasCooldown = _perZoneCooldowns.TryGetValue(_insideRepairZoneId, out var expireTime);

            // A zone is on cooldown only while its stored expiry lies in the future. A zone that
            // was never given a cooldown is not on cooldown.
            return hasCooldown && expireTime > NetworkTime.Time;
        }

        internal bool IsOnCooldown(int repairZoneId)
        {
            var hasCooldown = _perZoneCooldowns.TryGetValue(repairZoneId, out var expireTime);

            return hasCooldown && expireTime > NetworkTime.Time;
        }

        internal double GetCooldownExpireTime(int repairZoneId)
        {
            var hasCooldown = _perZoneCooldowns.TryGetValue(repairZoneId, out var expireTime);
            if (!hasCooldown)
                return 0;

            return expireTime;
        }

        /// <summary>
        /// Keyed by repair zone id. Entries are never removed, so old expiry times simply compare
        /// as past.
        /// </summary>
        private Dictionary<int, double> _perZoneCooldowns = new Dictionary<int, double>();
        private float _damageInterruptionTime = 5;
    }

    internal sealed class RepairZoneHealingManager : IInitialize, ITickable
    {
        /// <summary>
        /// Base heal per second, changed by SetHealRate. A value of 0 stops Tick from healing.
        /// </summary>
        public uint healingPerSecond = 1000;
        private Dictionary<InstantiatedCube, int> _proposedResult = new Dictionary<InstantiatedCube, int>();
        private List<HitCubeInfo> _healedCubes = new List<HitCubeInfo>();
        /// <summary>
        /// Seconds accumulated toward the next send, not the total time spent in the zone.
        /// </summary>
        private float _timeBeingHealed;
        private bool _sentHealingComplete;
        /// <summary>
        /// Health on entering the zone or when a heal cycle restarts. It stops the completion
        /// message from being sent when the player was already full on entry.
        /// </summary>
        private int _healthOnEntry;

        private bool _isSimulationState;

        private InRepairZoneState _repairZoneState;

        [Inject(true)] private ICommandFactory commandFactory { get; set; }
        [Inject(true)] private INetworkEventManagerClient networkEventManager { get; set; }
        [Inject(true)] private RepairZoneManager repairZoneManager { get; set; }
        [Inject(true)] private CubeHealingPropagator healingPropagator { get; set; }
        [Inject(true)] private CritHealContainer critHeal { get; set; }
        [Inject(true)] private PlayerTeamsContainer teamsContainer { get; set; }
        [Inject(true)] private HealthTracker healthTracker { get; set; }
        [Inject(true)] private MachinesContainer machinesContainer { get; set; }

        [Inject(true)] private PlayerModifierContainer modifiers { get; set; }

        public const float SEND_RATE = 0.33f;

        public void OnDependenciesInjected()
        {
            // Health changes are only tracked in the simulation state, and Tick also heals only in
            // that state.
            _isSimulationState = WorldSwitching.GetGameState() == GameState.Simulation;

            if (_isSimulationState)
            {
                healthTracker.OnPlayerHealthChanged += PlayerHealthChanged;
            }
        }

        private void PlayerHealthChanged(int shooterId, int playerId, int deltaHealth, TargetType targetType)
        {
            // Only changes to the local player's health while inside a zone matter.
            if (!teamsContainer.IsMe(playerId, TargetType.Player))
                return;

            if (_repairZoneState != InRepairZoneState.InZone)
                return;

            // cases we don't care
            switch (targetType)
            {
                // Only changes attributed to a player or a repair zone pass; every other target
                // type returns.
                case TargetType.Player:
                case TargetType.RepairZone:
                    break; // continue flow
                default:
                    return;
            }

            if (repairZoneManager.CurrentZoneOnCooldown())

                return;

            Utility.Console.Log($"<color=blue>PlayerHealthChanged</color>");

            var activeMachineId = machinesContainer.GetActiveMachineId(TargetType.Player, playerId);
            var combinedKey = LookupKey.GetCombinedKeyPlayer(playerId, activeMachineId);
            var playerHealthState = healthTracker.GetHealthStateLookupKey(combinedKey);

            // If the entry health was already at maximum, a new cycle starts from the current
            // health, so later damage followed by a re-heal can send completion again.
            if (_healthOnEntry >= playerHealthState.currentMaxHealth)
            {
                ResetHealingVariables();
                _healthOnEntry = playerHealthState.currentHealth;
            }

            // Completion is sent once per cycle, when health is at or above maximum and differs
            // from the entry value. Example: entering at 800 of 1000 and healing to 1000 sends it;
            // entering at 1000 does not.
            if (!_sentHealingComplete && playerHealthState.currentHealth >= playerHealthState.currentMaxHealth &&
                playerHealthState.currentHealth != _healthOnEntry)
            {
                if (ModerationData.IsDevOrTestBuild)
                    Utility.Console.Log($"<color=blue>RepairZoneHealComplete</color>");

                _healthOnEntry = playerHealthState.currentHealth;
                networkEventManager.SendEventToServer(NetworkEvent.RepairZoneHealComplete,
                    new NetworkDependency(), MessageSendMode.Reliable);

                _sentHealingComplete = true;
            }
        }

        internal void SetInRepairZoneState(InRepairZoneState repairZoneState)
        {
            _repairZoneState = repairZoneState;

            // Every state change restarts the send timer and allows a new completion message.
            ResetHealingVariables();

            if (repairZoneState == InRepairZoneState.InZone)
            {
                // If the lookup fails, the error is logged and _healthOnEntry keeps its previous
                // value.
                try
                {
                    var localPlayerId = teamsContainer.localPlayerId;
                    var machineId = machinesContainer.GetActiveMachineId(TargetType.Player, localPlayerId);
                    var combinedKey = LookupKey.GetCombinedKeyPlayer(localPlayerId, machineId);
                    _healthOnEntry = healthTracker.GetHealthStateLookupKey(combinedKey).currentHealth;
                }
                catch (Exception e)
                {
                    Utility.Console.LogError(e);
                }
            }
            else
            {
                _healthOnEntry = 0;
            }
        }

        private void ResetHealingVariables()
        {
            _timeBeingHealed = 0;
            _sentHealingComplete = false;
        }

        internal void SetHealRate(uint hps)
        {
            healingPerSecond = hps;
        }

        public void Tick(float deltaSec)
        {
            // Time accumulates only in simulation, inside a zone, with a positive rate, while the
            // zone is not on cooldown and the player has not been attacked recently.
            if (_isSimulationState && _repairZoneState == InRepairZoneState.InZone && healingPerSecond > 0 &&
                !repairZoneManager.CurrentZoneOnCooldown() && !repairZoneManager.PlayerInterrupted)
            {
                _timeBeingHealed += deltaSec;

                // Example: with 0.2 s ticks, the second tick reaches 0.4, sends a heal computed
                // from 0.4 s, and leaves 0.07 for the next interval.
                if (_timeBeingHealed > SEND_RATE)
                {
                    ComputeHealedCubes();
                    SendDataToServer();
                    // Subtracting whole send periods keeps the remainder below SEND_RATE rather
                    // than discarding it.
                    while (_timeBeingHealed > SEND_RATE)
                    {
                        _timeBeingHealed -= SEND_RATE;
                    }
                }
            }
        }

        private void ComputeHealedCubes()
        {
            _proposedResult.Clear();
            _healedCubes.Clear();

            var localPlayerId = teamsContainer.localPlayerId;

            // The crit multiplier is scaled by 0.625 but never drops below 1. Example: 2 gives
            // 1.25, and 1.2 gives 1.
            var critMultiplier =
                Mathf.Max(1f,
                    critHeal.GetMultiplier(localPlayerId) *
                    0.625f);

            // Example: 1000 per second over 0.4 s, with a crit factor of 1.25 and a modifier of 1,
            // gives CeilToInt(500) = 500.
            var critHealAmount =
                Mathf.CeilToInt(healingPerSecond * _timeBeingHealed * critMultiplier *
                                modifiers.GetModifierValue(localPlayerId, ModifierId.REPAIR_POINT));

            // The propagator fills _proposedResult with per-cube proposals, and the group is built
            // from those. _healedCubes stays empty when the group has no cubes.
            healingPropagator.ComputeProposedFusionShieldHeal(TargetType.Player, localPlayerId, critHealAmount,
                ref _proposedResult);
            var healingGroup = healingPropagator.GenerateHealingGroup(localPlayerId, _proposedResult);

            if (healingGroup.cubes.Count > 0)
            {
                healingPropagator.GenerateHealingGroupHitInfo(localPlayerId, healingGroup, ref _healedCubes);
            }
        }

        private void SendDataToServer()
        {
            // Nothing is sent when no cube needed healing.
            if (_healedCubes.Count > 0)
            {
                var healCubesDependency =
                    new HealedCubesDependency(teamsContainer.localPlayerId, _healedCubes);
                // A new command is built for each send and executed immediately.
                var command = commandFactory.Build<HealPlayerCubesInRepairZoneCommand>();

                command.Inject(healCubesDependency);
                command.Execute();
            }
        }
    }
}
