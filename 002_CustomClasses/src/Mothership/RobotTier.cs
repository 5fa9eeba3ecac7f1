/*
 * Turns the robot ranking and CPU into a 1-based tier, using per-tier rating and CPU ceilings that
 * arrive from ITierData. It also tracks whether rating or CPU is what holds the robot in its tier
 * (the "limited" flag). After injection it waits for the tier data; once the data arrives it
 * subscribes to ranking changes. Each change recomputes the tier and the limiter, and listeners
 * are notified only when a value changes. Megabot queries defer their answer until the megabot
 * data has loaded. The tier labels live in a static list, so the static string helpers need some
 * instance to have loaded data.
 */
using Svelto.IoC;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mothership
{
    internal sealed class RobotTier : IInitialize, IRobotTier
    {
        public uint currentTier { get { return _currentTier; } }

        [Inject(true)]
        public ITierData tierData { private get; set; }

        [Inject(true)]
        public IRobotRanking robotRanking { private get; set; }

        [Inject(true)]
        public MegabotData megabotData { private get; set; }

        Action<uint> OnRobotTierChange = (uint a) => { };
        Action<bool> OnRobotTierLimiterChange = (bool a) => { };

        const uint MEGABOT_TIER = 11;
        const string MEGABOT_TIER_SHORT_LABEL = "X";

        /// <summary>
        /// This list is static, so the last loaded labels are shared by every instance and by the
        /// static string methods.
        /// </summary>
        static List<string> _tierDataPretty;
        List<float> _tierDataRating;
        List<uint> _tierDataCpu;
        float _currentRobotRanking;
        uint _currentCPU;
        /// <summary>
        /// uint.MaxValue means no tier has been computed yet; CurrentTierLoaded and
        /// RegisterOnRobotTierChanged test for it.
        /// </summary>
        uint _currentTier = uint.MaxValue;
        /// <summary>
        /// Starts true. The limiter event fires only when SetLimiter computes a different value.
        /// </summary>
        bool _ratingLimited = true;

        public bool CurrentTierLoaded()
        {
            return _currentTier != uint.MaxValue;
        }

        /// <summary>
        /// Labels are indexed from tier 1, so tier 3 returns _tierDataPretty[2]. Tier 0, or no
        /// loaded labels, falls back to the number itself.
        /// </summary>
        public static string GetRobotTierString(uint tier)
        {
            if (_tierDataPretty == null || tier == 0)
            {
                return tier.ToString();
            }
            return _tierDataPretty[(int)tier - 1];
        }

        public static string GetRobotTierStringShort(uint tier)
        {
            if (_tierDataPretty == null || tier == 0)
            {
                return tier.ToString();
            }
            string tierString = _tierDataPretty[(int)tier - 1];
            if (tier == MEGABOT_TIER)
            {
                tierString = MEGABOT_TIER_SHORT_LABEL;
            }
            return tierString;
        }

        public string GetRobotTierStringShort()
        {
            return GetRobotTierStringShort(this.currentTier);
        }

        public void OnDependenciesInjected()
        {
            tierData.RegisterOnTierDataLoaded(OnLoadTierData);
        }

        public void RegisterOnRobotTierChanged(Action<uint> action)
        {
            this.OnRobotTierChange += action;
            if (_currentTier != uint.MaxValue)
            {
                action(_currentTier);
            }
        }

        public void UnregisterOnRobotTierChanged(Action<uint> action)
        {
            this.OnRobotTierChange -= action;
        }

        /// <summary>
        /// Unlike tier registration, this always calls the new listener at once. Before any ranking
        /// arrives, the value it passes is the initial true.
        /// </summary>
        public void RegisterOnRobotTierLimiterChanged(Action<bool> action)
        {
            OnRobotTierLimiterChange += action;
            action(_ratingLimited);
        }

        public void UnregisterOnRobotTierLimiterChanged(Action<bool> action)
        {
            OnRobotTierLimiterChange -= action;
        }

        /// <summary>
        /// The answer waits for the megabot data and compares _currentTier as it stands when the
        /// callback runs, not when this method is called.
        /// </summary>
        public void IsMegabot(Action<bool> isMegabot)
        {
            megabotData.RegisterOnMegabotDataLoaded((LoadMegabotDataDependency dependency) =>
            {
                isMegabot(_currentTier >= dependency.megabotTier);
            });
        }

        public void GetMegabotBattleStatus(Action<bool, bool> isMegabot)
        {
            megabotData.RegisterOnMegabotDataLoaded((LoadMegabotDataDependency dependency) =>
            {
                isMegabot(_currentTier >= dependency.megabotTier, _currentCPU >= dependency.megaBossCpu);
            });
        }

        public void IsMegabot(uint tier, Action<bool> isMegabot)
        {
            megabotData.RegisterOnMegabotDataLoaded((LoadMegabotDataDependency dependency) =>
            {
                isMegabot(tier >= dependency.megabotTier);
            });
        }

        /// <summary>
        /// The initial values are overwritten by the out parameters. The result is the tier the
        /// robot would reach with the cube added, checked against the megabot tier.
        /// </summary>
        public void WillCubePlacementMakeMegabot(CubeTypeID cubeId, Action<bool> willMakeMegabot)
        {
            float futureRanking = _currentRobotRanking;
            uint futureCPU = _currentCPU;

            robotRanking.GetRobotRankingWithCube(cubeId, out futureRanking, out futureCPU);

            uint futureTier = GetTier(futureRanking, futureCPU);

            IsMegabot(futureTier, willMakeMegabot);
        }

        /// <summary>
        /// Loads the data we require to work out our tier and adds a listener to robot ranking, we need to wait
        /// for save data AND data to we loaded - so general dependency about needing this to work was causing
        /// issues
        /// </summary>
        void OnLoadTierData(List<float> ratingData, List<uint> cpuData, List<uint> tierDataMinCPU, List<String> prettyData)
        {
            _tierDataRating = ratingData;
            _tierDataCpu = cpuData;
            _tierDataPretty = prettyData;
            robotRanking.AddCurrentRankingChangedListener(OnChangeRobotRanking);
        }

        void OnChangeRobotRanking(float currentRanking, uint currentCPU)
        {
            if (_tierDataRating != null && _tierDataCpu != null && _tierDataPretty != null)
            {
                _currentRobotRanking = currentRanking;
                _currentCPU = currentCPU;

                uint tier = GetTier(currentRanking, currentCPU);

                SetTier(tier);
                SetLimiter(tier);
            }
        }

        void SetTier(uint tier)
        {
            if (tier != _currentTier)
            {
                _currentTier = tier;
                this.OnRobotTierChange(_currentTier);
            }
        }

        void SetLimiter(uint tier)
        {
            // Tiers are 1-based. A tier past the end of the list leaves the limiter unchanged.
            var tierIndex = (int)tier - 1;

            if (tierIndex >= _tierDataRating.Count)
            {
                return;
            }
            // For tier 1 both indices are 0, so the "previous" ceilings are tier 1's own.
            int lastTierIndex = Mathf.Max(tierIndex - 1, 0);

            var limited = true;

            // A ranking above the previous rating ceiling with CPU below the previous CPU ceiling
            // counts as rating-limited. The reverse case counts as CPU-limited, which is false.
            if (_currentRobotRanking > _tierDataRating[lastTierIndex] && _currentCPU < _tierDataCpu[lastTierIndex])
            {
                limited = true;
            }
            else if (_currentCPU > _tierDataCpu[lastTierIndex] && _currentRobotRanking < _tierDataRating[lastTierIndex])
            {
                limited = false;
            }
            else
            {
                int nextTierIndex = tierIndex + 1;
                if (nextTierIndex >= _tierDataRating.Count)
                {
                    // On the top tier, CPU difference is signed so current CPU below the
                    // threshold gives a negative value.
                    limited = (_currentRobotRanking - _tierDataRating[tierIndex]) > ((long)_currentCPU - _tierDataCpu[tierIndex]);
                }
                else
                {
                    // Otherwise both values are expressed as progress through the band between the
                    // previous and current ceilings, and the larger progress decides. Example:
                    // rating ceilings 100 and 200 with a ranking of 150 give 0.5; CPU ceilings 10
                    // and 30 with a CPU of 25 give 0.75, so limited is false. If a band has zero
                    // width, the value is divided by tier 1's ceiling instead. It stays 0 if that
                    // ceiling is 0.
                    float rank = 0f;
                    if (_tierDataRating[lastTierIndex] != _tierDataRating[tierIndex])
                    {
                        rank = (_currentRobotRanking - _tierDataRating[lastTierIndex]) / (_tierDataRating[tierIndex] - _tierDataRating[lastTierIndex]);
                    }
                    else if (_tierDataRating[0] > 0)
                    {
                        rank = _currentRobotRanking / _tierDataRating[0];
                    }

                    float cpu = 0f;
                    if (_tierDataCpu[lastTierIndex] != _tierDataCpu[tierIndex])
                    {
                        cpu = (float)((long)_currentCPU - _tierDataCpu[lastTierIndex]) / (_tierDataCpu[tierIndex] - _tierDataCpu[lastTierIndex]);
                    }
                    else if (_tierDataCpu[0] != 0)
                    {
                        cpu = (float)_currentCPU / _tierDataCpu[0];
                    }

                    limited = (rank > cpu);
                }
            }

            if (_ratingLimited != limited)
            {
                _ratingLimited = limited;
                this.OnRobotTierLimiterChange(_ratingLimited);
            }
        }

        /// <summary>
        /// Returns the 1-based position of the first tier whose rating and CPU ceilings both reach
        /// the given values, or the tier count if none do. Example: ratings [100, 200, 300], CPU
        /// [10, 20, 30], ranking 150 and CPU 25. Tier 1 fails on rating, tier 2 fails on CPU and
        /// tier 3 passes, so the result is 3. Without data the method returns 1.
        /// </summary>
        uint GetTier(float currentRanking, uint currentCPU)
        {
            if (_tierDataRating != null && _tierDataCpu != null)
            {
                uint numTiers = 0;
                for (int i = 0; i < _tierDataRating.Count; ++i)
                {
                    ++numTiers;
                    if (_tierDataRating[i] >= currentRanking &&
                        _tierDataCpu[i] >= currentCPU)
                    {
                        return numTiers;
                    }
                }
                return numTiers;
            }
            return 1;
        }
    }
}
