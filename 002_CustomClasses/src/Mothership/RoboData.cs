/*
 * Caches the latest robot tier, player level, robot ranking, garage slot, robot class and robot
 * name that four injected sources push in, and lets callers queue actions until that snapshot is
 * complete. OnFrameworkInitialized registers the listeners and OnFrameworkDestroyed removes them.
 * Each handler stores its value and then calls CheckIfReady. Every field starts at a sentinel
 * (MaxValue or null) that means "not yet received", and the Get methods return false while their
 * field still holds it. Readiness needs the tier, level, ranking, slot and name; the robot class
 * is not part of it.
 */
using System;

namespace Mothership
{
    public sealed class RoboData : Svelto.Context.IWaitForFrameworkInitialization, Svelto.Context.IWaitForFrameworkDestruction
    {
        private Action _runWhenReady;

        /// <summary>
        /// These sentinels mark values that no source has reported yet: uint.MaxValue,
        /// float.MaxValue and null. isReady and the Get methods compare against them.
        /// </summary>
        private uint _lastRecordedGarageSlotIndex = uint.MaxValue;
        private uint _lastRecordedTier = uint.MaxValue;
        private uint _lastRecordedLevel = uint.MaxValue;
        private float _lastRecordedRanking = float.MaxValue;
        private RobotClass _lastRecordedRobotClass = RobotClass.unknown;
        private string _lastRecordedRobotName = null;

        [Svelto.IoC.Inject(true)]
        internal IRobotRanking roboranking
        {
            private get;
            set;
        }

        [Svelto.IoC.Inject(true)]
        internal IRobotTier robotier
        {
            private get;
            set;
        }

        [Svelto.IoC.Inject(true)]
        internal IPlayerLevel playerLevel
        {
            private get;
            set;
        }

        [Svelto.IoC.Inject(true)]
        internal GaragePresenter garage
        {
            private get;
            set;
        }

        /// <summary>
        /// This property can only be set. If every required value is already recorded, the action
        /// runs at once and is not stored. Otherwise it is added to the multicast delegate, and
        /// CheckIfReady later runs the queued actions in the order they were added.
        /// </summary>
        public Action RunWhenReady
        {
            set
            {
                if (isReady)
                {
                    value();
                    return;
                }

                _runWhenReady += value;
            }
        }

        private bool isReady
        {
            get
            {
                return _lastRecordedTier != uint.MaxValue &&
                       _lastRecordedLevel != uint.MaxValue &&
                       _lastRecordedRanking != float.MaxValue &&
                       _lastRecordedGarageSlotIndex != uint.MaxValue &&
                       _lastRecordedRobotName != null;
            }
        }

        /// <summary>
        /// The RobotTier and RobotRanking implementations replay their current value on
        /// registration when they have one, so readiness can be reached during this call.
        /// </summary>
        public void OnFrameworkInitialized()
        {
            robotier.RegisterOnRobotTierChanged(OnRobotTierChanged);
            roboranking.AddCurrentRankingChangedListener(OnRobotRankingChanged);
            playerLevel.OnPlayerLevelChanged(OnPlayerLevelChanged);
            garage.AddCurrentGarageNameChangedListener(OnRobotNameChanged);
            garage.OnInitialMachineBuilt += OnInitialMachineBuilt;
            garage.OnGarageLoaded += InitCurrentGarageSlot;
            garage.OnGarageSlotChange += HandleOnGarageSlotChange;
        }

        /// <summary>
        /// Three garage events (initial build, garage loaded and slot change) each record the slot
        /// index together with the class the garage reports at that moment.
        /// </summary>
        private void OnInitialMachineBuilt()
        {
            _lastRecordedGarageSlotIndex = garage.currentGarageSlot;
            _lastRecordedRobotClass = garage.CurrentSlotClass;
            CheckIfReady();
        }

        void HandleOnGarageSlotChange(uint currentSlot)
        {
            _lastRecordedGarageSlotIndex = currentSlot;
            _lastRecordedRobotClass = garage.CurrentSlotClass;
            CheckIfReady();
        }

        void InitCurrentGarageSlot()
        {
            _lastRecordedGarageSlotIndex = garage.currentGarageSlot;
            _lastRecordedRobotClass = garage.CurrentSlotClass;
            CheckIfReady();
        }

        public void OnFrameworkDestroyed()
        {
            robotier.UnregisterOnRobotTierChanged(OnRobotTierChanged);
            roboranking.RemoveCurrentRankingChangedListener(OnRobotRankingChanged);
            playerLevel.UnregisterOnPlayerLevelChanged(OnPlayerLevelChanged);
            garage.RemoveCurrentGarageNameChangedListener(OnRobotNameChanged);
            garage.OnInitialMachineBuilt -= OnInitialMachineBuilt;
            garage.OnGarageLoaded -= InitCurrentGarageSlot;
            garage.OnGarageSlotChange -= HandleOnGarageSlotChange;
        }

        public void OnRobotTierChanged(uint level)
        {
            _lastRecordedTier = level;
            CheckIfReady();
        }

        public void OnPlayerLevelChanged(uint level)
        {
            _lastRecordedLevel = level;
            CheckIfReady();
        }

        /// <summary>
        /// The CPU value is ignored; only the ranking counts toward readiness.
        /// </summary>
        public void OnRobotRankingChanged(float ranking, uint cpu)
        {
            _lastRecordedRanking = ranking;
            CheckIfReady();
        }

        public void OnRobotNameChanged(string robotName)
        {
            _lastRecordedRobotName = robotName;
            CheckIfReady();
        }

        public bool GetRank(out float rank)
        {
            rank = float.MaxValue;
            if (_lastRecordedRanking != float.MaxValue)
            {
                rank = _lastRecordedRanking;
                return true;
            }
            return false;
        }

        public bool GetLevel(out uint level)
        {
            level = uint.MaxValue;
            if (_lastRecordedLevel != uint.MaxValue)
            {
                level = _lastRecordedLevel;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The local is set to the sentinel first, so the comparison tests the field against
        /// uint.MaxValue. A false return leaves tier at that sentinel.
        /// </summary>
        public bool GetTier(out uint tier)
        {
            tier = uint.MaxValue;
            if (_lastRecordedTier != tier)
            {
                tier = _lastRecordedTier;
                return true;
            }
            return false;
        }

        public RobotClass GetLastRobotClass()
        {
            return _lastRecordedRobotClass;
        }


        /// <summary>
        /// This follows the same pattern as GetTier. name is set to null first, so the method
        /// returns true once any non-null name has been recorded.
        /// </summary>
        public bool GetLastRobotName(out string name)
        {
            name = null;
            if (_lastRecordedRobotName != name)
            {
                name = _lastRecordedRobotName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns uint.MaxValue until a garage event has supplied a slot, and gives no success
        /// flag.
        /// </summary>
        public uint GetCurrentGarageSlot()
        {
            return _lastRecordedGarageSlotIndex;
        }

        /// <summary>
        /// The delegate is cleared after it is invoked, so each queued action runs once. Later
        /// value changes do not run it again, and actions added afterwards run immediately through
        /// RunWhenReady.
        /// </summary>
        private void CheckIfReady()
        {
            if (_runWhenReady != null && isReady)
            {
                _runWhenReady();
                _runWhenReady = null;
            }
        }
    }
}
