/*
 * Tracks each player's overclock progress. CPU values per machine arrive from
 * MachineCpuDataManager. Clock-cycle awards are priced by ComputeClockCyclesBonus and committed
 * through AwardedClockCyclesConfirmed, which moves the player along a sorted threshold list and
 * raises level-up and progress events. On injection the class subscribes to CPU reports and
 * requests level data and advancement data; the threshold list is built only after both answers
 * have arrived. Per-player state sits in one dictionary keyed by player id and is created on a
 * player's first CPU report, so methods that index it directly throw for players not yet reported.
 * Level changes go both to this class's own event and to the shared OverclockerLevelObserver.
 */
using UnityEngine;
using System.Collections;
using Svelto.Context;
using Svelto.IoC;
using System.Collections.Generic;
using System;

namespace Simulation
{
    internal sealed class OverclockerAdvancementManager :
        IWaitForFrameworkDestruction,
        Svelto.IoC.IInitialize
    {
        /// <summary>
        /// Per-player progress state: CPU per machine slot, accumulated clock cycles, and the index
        /// into the sorted threshold list that the player has reached.
        /// </summary>
        private class PlayerOverclockerData
        {
            //per machine!!!
            public float[] cpuPerMachine;
            /// <summary>
            /// Stored total; AwardedClockCyclesConfirmed caps it at the threshold of the last list
            /// index.
            /// </summary>
            public float clockCycles;
            /// <summary>
            /// An index into _levelThresholds, not a level id, except that PracticeModeLevelUp
            /// assigns the level number to it directly.
            /// </summary>
            public int overclockLevelIndex = 0;
            public float maxCpu;
            public float averageCpu;

            /// <summary>
            /// Averages every slot, so machines that have not reported yet count as zero; for
            /// example, slots {800, 0, 400} give an average of 400. maxCpu is compared against its
            /// own earlier value and is not cleared first, so it keeps the highest value seen since
            /// it was last zeroed.
            /// </summary>
            internal void RecalculateAverageCPU()
            {
                // An empty array gives zero for both figures instead of dividing by a length of
                // zero.
                if (cpuPerMachine.Length == 0)
                {
                    averageCpu = 0f;
                    maxCpu = 0f;
                    return;
                }

                var clockCyclesSum = 0f;

                for (var i = 0; i < cpuPerMachine.Length; i++)
                {
                    var currentCpu = cpuPerMachine[i];

                    if (currentCpu > maxCpu)
                    {
                        maxCpu = currentCpu;
                    }

                    clockCyclesSum += currentCpu;
                }

                averageCpu = clockCyclesSum / cpuPerMachine.Length;
            }
        }

        /// <summary>
        /// Raised with the player id, the level id and that level's data whenever a player's
        /// threshold index changes. The empty default handler lets it be invoked with no
        /// subscribers.
        /// </summary>
        public event Action<int, uint, OverclockerLevelData> OnOverclockerLevelUp = (playerId, level, levelData) =>
        {
        };

        /// <summary>
        /// The arguments are the stored clock cycles, the amount this update added, and the
        /// progress between the previous and current thresholds as a 0–1 fraction. Practice mode
        /// passes a fraction of 0.
        /// </summary>
        public event Action<int, float, float, float> OnPlayerclockCyclesUpdate = (playerId, totalClockCycles, addedClockCycles, percentageToNextLevel) =>
        {
        };

        private const uint MIN_GAME_TIER_INDEX_OVERCLOCK_ENABLED = 1;

        [Inject(optional: true)]
        internal Svelto.ServiceLayer.IServiceRequestFactory serviceFactory { private get; set; }

        [Inject(optional: true)]
        internal OverclockerData overclockerData { private get; set; }

        [Inject(optional: true)]
        internal MachineCpuDataManager machineCpuDataManager { private get; set; }

        [Inject(optional: true)]
        internal CubeRatingData cubeRating { private get; set; }

        [Inject(optional: true)]
        internal OverclockerLevelObserver overclockerLevelObserver { private get; set; }

        [Inject(optional: true)]
        internal CustomClasses.Simulation.MachinesContainer machineContainer { private get; set; }

        /// <summary>
        /// Filled by HandleOnMachineCpuInitialized, with one entry per player id.
        /// </summary>
        private Dictionary<int, PlayerOverclockerData> _playersOverclockData = new Dictionary<int, PlayerOverclockerData>();

        /// <summary>
        /// Built by HandleOnOverclockerDataReady and ordered by level id; it stays null until both
        /// loads have answered.
        /// </summary>
        private List<OverclockerThreshold> _levelThresholds;
        /// <summary>
        /// The two flags let either answer arrive first; whichever handler runs second sees both
        /// flags set and fires the completion callback.
        /// </summary>
        private bool _levelDataLoaded = false;
        private bool _advancementDataLoaded = false;

        /// <summary>
        /// Outside multiplayer, jumps a known player straight to a level. The threshold at index
        /// level-1 becomes the stored clock cycles, while the stored index is set to level itself.
        /// level must be from 1 to the threshold count, or the list lookup throws.
        /// </summary>
        public void PracticeModeLevelUp(int playerId, uint level)
        {
            PlayerOverclockerData playerOverclockData;

            if (!WorldSwitching.IsMultiplayer() && _playersOverclockData.TryGetValue(playerId, out playerOverclockData))
            {
                float clockCyclesForLevel = _levelThresholds[(int)level - 1].threshold;
                // The reported gain is the distance from the old cycles to the target threshold;
                // for example, 500 - 320 = 180.
                float previousClockCycles = clockCyclesForLevel - playerOverclockData.clockCycles;
                playerOverclockData.overclockLevelIndex = (int)level;
                playerOverclockData.clockCycles = clockCyclesForLevel;

                OnPlayerclockCyclesUpdate(playerId, playerOverclockData.clockCycles, previousClockCycles, 0f);
                OnOverclockerLevelUp(playerId, level, overclockerData.GetOverclockerData(level));
                overclockerLevelObserver.LevelChanged(playerId, level, overclockerData.GetOverclockerData(level));
            }

            return;
        }

        /// <summary>
        /// Counts thresholds in list order that do not exceed the player's cycles, truncated to
        /// uint, and stops at the first higher one. For example, thresholds 0, 100, 250 with 180
        /// cycles give 2. An unknown player counts as having 0 cycles. Returns false when the count
        /// is 0, including when the thresholds are not built yet and the exception this raises is
        /// logged here.
        /// </summary>
        public bool TryGetPlayerOcLevel(int playerId, out int ocLevelIndex)
        {
            ocLevelIndex = 0;
            bool isLevelFound = false;
            try
            {
                uint clockCycles = 0;
                PlayerOverclockerData playerOverclockData;
                if (_playersOverclockData.TryGetValue(playerId, out playerOverclockData))
                {
                    clockCycles = (uint)playerOverclockData.clockCycles;
                }

                int count = _levelThresholds.Count;
                for (int i = 0; i < count; i++)
                {
                    uint threshold = _levelThresholds[i].threshold;
                    if(threshold > clockCycles)
                    {
                        break;
                    }
                    ocLevelIndex++;
                }
                isLevelFound = ocLevelIndex != 0;
            }
            catch (System.Exception ex)
            {
                Utility.Console.LogError(new Exception("An error occured while getting OC level for player {0}".FormatWith(playerId), ex));
            }
            return isLevelFound;
        }

        [Obsolete("This does not work properly. Use TryGetPlayerOcLevel instead")]
        public uint GetPlayerOCLevel(int playerId)
        {
            try
            {
                uint playerOCLevel;
                uint clockCycles = 0;

                PlayerOverclockerData playerOverclockData;
                if (_playersOverclockData.TryGetValue(playerId, out playerOverclockData))
                {
                    clockCycles = (uint)playerOverclockData.clockCycles;
                }

                playerOCLevel = 0;

                int count = _levelThresholds.Count;
                for (int i = 0; i < count; i++)
                {
                    uint threshold = _levelThresholds[i].threshold;
                    if(threshold > clockCycles)
                    {
                        break;
                    }
                    playerOCLevel++;
                }
                if (playerOCLevel == 0u)
                {
                    return 1u;
                }
                return playerOCLevel;
            }
            catch (System.Exception ex)
            {
                Utility.Console.LogError(new Exception("An error occured while getting OC level for player {0}".FormatWith(playerId), ex));
            }
            return 0u;
        }

        /// <summary>
        /// Subscribes to CPU reports before starting the loads, so per-player data is collected
        /// while the level tables are still pending.
        /// </summary>
        public void OnDependenciesInjected()
        {
            machineCpuDataManager.OnMachineCpuInitialized += HandleOnMachineCpuInitialized;

            LoadData(HandleOnOverclockerDataReady);
        }

        /// <summary>
        /// Removes the handler added in OnDependenciesInjected.
        /// </summary>
        public void OnFrameworkDestroyed()
        {
            machineCpuDataManager.OnMachineCpuInitialized -= HandleOnMachineCpuInitialized;
        }

        /// <summary>
        /// Returns false with a zero bonus once the awarded player sits at the last threshold
        /// index. Otherwise the bonus is the per-type multiplier × the difference multiplier ×
        /// quantity; for example, 10 × 1.4 × 3 = 42. Both players must already have per-player
        /// data, because the dictionary is indexed directly.
        /// </summary>
        public bool ComputeClockCyclesBonus(int awardedPlayer, int otherPlayer, BonusType bonusType, uint quantity, out float clockCyclesBonus)
        {
            var earnsBonus = _playersOverclockData[awardedPlayer].overclockLevelIndex < GetMaxAllowedOverclockLevelIndex();

            clockCyclesBonus = 0f;

            if (!earnsBonus)
            {
                return false;
            }

            var advancementData = overclockerData.GetOverclockerAdvancementData();

            var cpuBonusMult = GetCpuBonusMultiplier(bonusType, advancementData);

            float cpuDiffMult = 1;

            // The difference multiplier weighs the two players' CPU and level. Each bonus type
            // picks the clamp range and which CPU figure is compared.
            switch (bonusType)
            {
                case BonusType.HealCubes:
                    // For HealCubes, the result is clamped again to the range 0.9–1.1.
                    cpuDiffMult = Mathf.Clamp(ComputeOverclockDifferentiatorMultiplier(
                                                  awardedPlayer, otherPlayer,
                                                  -0.99f, 1.00f),
                                              0.9f, 1.1f);
                    break;

                case BonusType.HealAssist:
                    // HealAssist passes the players in swapped order, so the multiplier rises when
                    // the awarded player is the stronger of the two.
                    cpuDiffMult = ComputeOverclockDifferentiatorMultiplier(
                        otherPlayer, awardedPlayer,
                        -0.9667f, 0.75f);
                    break;

                case BonusType.Scout:
                case BonusType.Spot:
                    // Scout and Spot compare the awarded player's active machine against the other
                    // player's highest machine CPU.
                    cpuDiffMult = ComputeOverclockDifferentiatorMultiplier(awardedPlayer, otherPlayer,
                                                                           -0.5f, 2.5f,
                                                                           CpuConsidered.ActiveMachine, CpuConsidered.Max);
                    break;

                // Protonium cubes keep a difference multiplier of 1, so only the per-type amount
                // applies.
                case BonusType.DestroyedProtoniumCubes:
                    break;

                default:
                    cpuDiffMult = ComputeOverclockDifferentiatorMultiplier(
                                awardedPlayer, otherPlayer,
                                -0.99f, 1.00f,
                                CpuConsidered.ActiveMachine, CpuConsidered.ActiveMachine
                                );
                    break;
            }

            clockCyclesBonus = cpuBonusMult * cpuDiffMult * quantity;
            return true;
        }

        /// <summary>
        /// Commits a confirmed total for a known player. The added amount is measured before the
        /// total is capped. The level search starts at the current index and is capped at the last
        /// index, so the index never moves down. For example, with thresholds 0, 100, 250, index 1
        /// and 180 cycles, the search returns 2 and a level-up fires with the level id stored at
        /// index 2.
        /// </summary>
        public void AwardedClockCyclesConfirmed(int playerId, float currentClockCycles)
        {
            PlayerOverclockerData playerOverclockData;

            if (_playersOverclockData.TryGetValue(playerId, out playerOverclockData))
            {
                var maxAlowedOverclockLevelIndex = GetMaxAllowedOverclockLevelIndex();

                var clockCyclesAmount = currentClockCycles - playerOverclockData.clockCycles;

                playerOverclockData.clockCycles = Math.Min(currentClockCycles,
                                                        _levelThresholds[maxAlowedOverclockLevelIndex - 1].threshold);
                var nextLevelIndex = FindLevelIndex(playerOverclockData.overclockLevelIndex, currentClockCycles);
                nextLevelIndex = Math.Min(nextLevelIndex, maxAlowedOverclockLevelIndex);

                if (nextLevelIndex != playerOverclockData.overclockLevelIndex)
                {
                    var levelId = _levelThresholds[nextLevelIndex].levelId;

                    playerOverclockData.overclockLevelIndex = nextLevelIndex;
                    OnOverclockerLevelUp(playerId, levelId, overclockerData.GetOverclockerData(levelId));
                    overclockerLevelObserver.LevelChanged(playerId, levelId, overclockerData.GetOverclockerData(levelId));
                }

                // Progress fraction: with a previous threshold of 100, a current threshold of 250
                // and 175 stored cycles, the result is 1 - (75 / 150) = 0.5. At index 0 the lower
                // bound is 0.
                var totalClockCycles = (float)_levelThresholds[playerOverclockData.overclockLevelIndex].threshold;
                var previousClockCycles = 0f;

                if (playerOverclockData.overclockLevelIndex > 0)
                {
                    previousClockCycles = _levelThresholds[playerOverclockData.overclockLevelIndex - 1].threshold;
                }

                var percetageBetweenLevels = 1f - ((totalClockCycles - playerOverclockData.clockCycles) /
                                                   (totalClockCycles - previousClockCycles));

                OnPlayerclockCyclesUpdate(playerId,
                                          playerOverclockData.clockCycles,
                                          clockCyclesAmount,
                                          percetageBetweenLevels);
            }
        }

        /// <summary>
        /// Indexes the dictionary directly, so it throws for a player with no CPU report yet.
        /// </summary>
        public float GetCurrentClockCycles(int playerId)
        {
            return _playersOverclockData[playerId].clockCycles;
        }

        public bool IsEnabled()
        {
            return GameModeUtil.HasOverclocking(WorldSwitching.GetGameModeType());
        }

        /// <summary>
        /// Returns the first index from startIndex whose threshold is at or above clockCycles, or
        /// the last index when none is. For example, thresholds 0, 100, 250 with 120 cycles give 2.
        /// </summary>
        private int FindLevelIndex(int startIndex, float clockCycles)
        {
            for (var i = startIndex; i < _levelThresholds.Count; i++)
            {
                if (clockCycles <= _levelThresholds[i].threshold)
                {
                    return i;
                }
            }

            return _levelThresholds.Count - 1;
        }

        /// <summary>
        /// Issues both requests at once. Each answer stores its data and sets its flag, and
        /// onLoadSuccessful runs once both flags are set.
        /// </summary>
        private void LoadData(Action onLoadSuccessful)
        {
            var levelsDataRequest = serviceFactory.Create<Svelto.ServiceLayer.ILoadOverclockerLevelDataFromCacheRequest>();
            levelsDataRequest.SetAnswer(new Svelto.ServiceLayer.ServiceAnswer<Dictionary< uint,OverclockerLevelData >>(
            (serviceData) =>
            {
                HandleLevelDataLoadSuccessful(serviceData, onLoadSuccessful);
            }));
            levelsDataRequest.Execute();

            var advancementDataRequest = serviceFactory.Create<ILoadOverclockerAdvancementData>();
            advancementDataRequest.SetAnswer(new Svelto.ServiceLayer.ServiceAnswer<OverclockerAdvancementData>(
                (data) => { HandleAdvancementDataLoadSuccessful(data, onLoadSuccessful); }
            ));
            advancementDataRequest.Execute();
        }

        private void HandleAdvancementDataLoadSuccessful(OverclockerAdvancementData overclockerAdvancementData, Action onLoadingCmplete)
        {
            overclockerData.SetAdvancementData(overclockerAdvancementData);
            _advancementDataLoaded = true;
            if (IsLoadingComplete())
            {
                onLoadingCmplete();
            }
        }

        private void HandleLevelDataLoadSuccessful(Dictionary<uint, OverclockerLevelData> serviceData, Action onLoadingCmplete)
        {
            overclockerData.SetLevelData(serviceData);
            _levelDataLoaded = true;
            if (IsLoadingComplete())
            {
                onLoadingCmplete();
            }
        }

        private bool IsLoadingComplete()
        {
            return _advancementDataLoaded && _levelDataLoaded;
        }

        private enum CpuConsidered
        {
            ActiveMachine, Average, Max
        }

        /// <summary>
        /// Each part is clamped to [min, max], then their sum is clamped again and 1 is added, so
        /// the result lies in [1+min, 1+max]. For example, with a CPU balance of 1000 and a level
        /// balance of 5, other CPU 1200 against 1000 gives 0.2 and one level ahead gives 0.2, for a
        /// result of 1.4. The result rises when the other player is stronger.
        /// </summary>
        private float ComputeOverclockDifferentiatorMultiplier(int awardedPlayer, int otherPlayer,
                                                               float minBonusMult = -1f, float maxBonusMult = 1f,
                                                               CpuConsidered awardedPlayerCpuConsidered = CpuConsidered.ActiveMachine,
                                                               CpuConsidered otherPlayerCpuConsidered = CpuConsidered.ActiveMachine
                                                               )
        {
            var advancementData = overclockerData.GetOverclockerAdvancementData();

            var awardedPlayerData = _playersOverclockData[awardedPlayer];
            var otherPlayerData = _playersOverclockData[otherPlayer];

            var playerCpu = GetCPU(awardedPlayer, awardedPlayerData, awardedPlayerCpuConsidered);
            var otherPlayerCpu = GetCPU(otherPlayer, otherPlayerData, otherPlayerCpuConsidered);

            var cpuMult = Mathf.Clamp((otherPlayerCpu - playerCpu) / advancementData.cpuDiffBalance,
                                        1f * minBonusMult, 1f * maxBonusMult);

            var levelMult = Mathf.Clamp((otherPlayerData.overclockLevelIndex - awardedPlayerData.overclockLevelIndex) / (float)advancementData.overclockDiffBalance,
                                        1f * minBonusMult, 1f * maxBonusMult);

            return 1 + Mathf.Clamp(cpuMult + levelMult, 1f * minBonusMult, 1f * maxBonusMult);
        }


        /// <summary>
        /// ActiveMachine, and any other unlisted value, reads the CPU slot of the machine the
        /// player is currently using. machineContainer must report an id inside the array.
        /// </summary>
        private float GetCPU(int playerId, PlayerOverclockerData data, CpuConsidered cpuConsidered)
        {
            switch (cpuConsidered)
            {
                case CpuConsidered.ActiveMachine:
                default:
                    var activeMachineId = machineContainer.GetActiveMachineId(TargetType.Player, playerId);
                    return data.cpuPerMachine[activeMachineId];
                case CpuConsidered.Average:
                    return data.averageCpu;
                case CpuConsidered.Max:
                    return data.maxCpu;
            }

        }

        /// <summary>
        /// Picks the per-type amount from the advancement data. Spot uses the scout value, and
        /// types not listed here keep a multiplier of 1.
        /// </summary>
        private float GetCpuBonusMultiplier(BonusType bonusType, OverclockerAdvancementData overclockerAdvancementData)
        {
            var cpuBonusMult = 1f;

            switch (bonusType)
            {
                case BonusType.DestroyedCubes:
                    cpuBonusMult = overclockerAdvancementData.destroyedCpu;

                    break;
                case BonusType.DestroyedCubesDefendingTheBase:
                    cpuBonusMult = overclockerAdvancementData.destroyedCpuIndefence;

                    break;
                case BonusType.DestroyedCubesInProtection:
                    cpuBonusMult = overclockerAdvancementData.destroyedCpuInProtection;

                    break;
                case BonusType.DestroyedProtoniumCubes:
                    cpuBonusMult = overclockerAdvancementData.protoniumDestroyedCPU;

                    break;
                case BonusType.HealAssist:
                    cpuBonusMult = overclockerAdvancementData.healAssist;

                    break;
                case BonusType.HealCubes:
                    cpuBonusMult = overclockerAdvancementData.healCPU;

                    break;
                case BonusType.Kill:
                    cpuBonusMult = overclockerAdvancementData.kill;

                    break;
                case BonusType.KillAssist:
                    cpuBonusMult = overclockerAdvancementData.assist;

                    break;
                case BonusType.Scout:
                    cpuBonusMult = overclockerAdvancementData.scout;

                    break;
                case BonusType.Spot:
                    cpuBonusMult = overclockerAdvancementData.scout;

                    break;
            }
            return cpuBonusMult;
        }

        /// <summary>
        /// Runs after both loads have finished: it makes one threshold per level key, holding that
        /// level's required clock cycles.
        /// </summary>
        private void HandleOnOverclockerDataReady()
        {
            ICollection<uint> keys = overclockerData.GetAllOverclockerLevelKeys();

            _levelThresholds = new List<OverclockerThreshold>();
            foreach (var levelId in keys)
            {
                var levelData = overclockerData.GetOverclockerData(levelId);
                var newThreshold = new OverclockerThreshold(levelId, levelData.clockCyclesRequired);
                _levelThresholds.Add(newThreshold);
            }

            // Sorting uses CompareTo, which orders by level id, so list indices follow ascending
            // level ids.
            _levelThresholds.Sort();
        }

        /// <summary>
        /// Pairs a level id with its required clock cycles. Comparison looks only at the level id;
        /// equal ids compare as 0.
        /// </summary>
        private class OverclockerThreshold : IComparable<OverclockerThreshold>
        {
            public uint levelId { get; private set; }
            public uint threshold { get; private set; }

            public OverclockerThreshold(uint _levelId, uint _threshold)
            {
                levelId = _levelId;
                threshold = _threshold;
            }

            public int CompareTo(OverclockerThreshold other)
            {
                var compareStatement = 0;

                if (levelId < other.levelId)
                {
                    compareStatement = -1;
                }
                if (levelId > other.levelId)
                {
                    compareStatement = 1;
                }

                return compareStatement;
            }
        }

        /// <summary>
        /// A player's first report allocates one slot per machine and seeds both the average and
        /// the max with that value. Later reports fill their own slot and recompute the average and
        /// max through RecalculateAverageCPU.
        /// </summary>
        private void HandleOnMachineCpuInitialized(int playerId, int machineId, uint cpuValue)
        {
            if (!_playersOverclockData.ContainsKey(playerId))
            {
                var newData = new PlayerOverclockerData();
                newData.cpuPerMachine = new float[CustomClasses.Simulation.MachinesContainer.GetMachineCount(TargetType.Player, playerId)];
                newData.cpuPerMachine[machineId] = cpuValue;
                newData.clockCycles = 0f;
                newData.overclockLevelIndex = 0;
                newData.averageCpu = cpuValue;
                newData.maxCpu = cpuValue;
                _playersOverclockData[playerId] = newData;
            }
            else
            {
                _playersOverclockData[playerId].cpuPerMachine[machineId] = cpuValue;
                _playersOverclockData[playerId].RecalculateAverageCPU();
            }
        }

        /// <summary>
        /// Adds one CPU rating per distinct cube type key, then scales the sum in unsigned
        /// arithmetic. For example, two types rated 5 and 8 with a multiplier of 3 give 39.
        /// </summary>
        private uint ProcessCpuBonus(uint cpuMultiplier, Dictionary<uint, uint> aggregateCubesCount)
        {
            var totalCPU = 0u;

            foreach (var record in aggregateCubesCount)
            {
                totalCPU += cubeRating.GetCubeCPURating(new CubeTypeID(record.Key));
            }

            return totalCPU * cpuMultiplier;
        }

        /// <summary>
        /// The last threshold index serves as the cap for both the level index and the stored clock
        /// cycles.
        /// </summary>
        private int GetMaxAllowedOverclockLevelIndex()
        {
            return _levelThresholds.Count - 1;
        }
    }
}
