/*
 * Positions a slider that spans every tier in equal bands, placing the robot inside its current
 * tier's band by either its ranking or its CPU, depending on the limiter flag. Tier tables and the
 * current tier feed StoreTierBoundsInfo, which caches the current tier's lower and upper bounds
 * and then replays the last ranking so the slider redraws. Ranking updates go straight to
 * UpdateHUD. MaxValue sentinels mark data not yet received.
 */
using UnityEngine;
using System.Collections.Generic;
using Svelto.IoC;

namespace Mothership
{
    public sealed class HUDRobotRankingUpdater : MonoBehaviour
    {
        #region Public properties
        public UISlider currentRRSlider;
        #endregion

        #region Private properties
        /// <summary>
        /// uint.MaxValue means no tier has been reported yet; StoreTierBoundsInfo does nothing
        /// until it changes.
        /// </summary>
        uint _localCurrentTier = uint.MaxValue;
        bool _robotRatingLimited = true;

        uint _localNumTiers = 1;
        /// <summary>
        /// float.MaxValue here, and uint.MaxValue for the CPU, mean no ranking has been reported;
        /// UpdateHUD leaves the slider alone until a real value arrives.
        /// </summary>
        float _localCurrentRobotRanking = float.MaxValue;
        uint _localCurrentRobotCPU = uint.MaxValue;
        float _tierRRBoundMax       = float.MaxValue;
        uint  _tierCPUBoundMax      = uint.MaxValue;
        float  _tierRRBoundMin      = 0.0f;
        uint   _tierCPUBoundMin     = 0;

        List<float>         _localTierDataRating;
        List<uint>          _localTierDataCPU;
        #endregion

        #region Dependencies
        [Inject(optional = true)]
        internal IRobotRanking  robotRanking { private get; set; }
        [Inject(optional = true)]
        internal ITierData      tierData     { private get; set; }
        [Inject(optional = true)]
        internal IRobotTier     robotTier    { private get; set; }
        #endregion

        void Start()
        {
            robotRanking.AddCurrentRankingChangedListener( OnCurrentRobotRankingChanged );
            tierData.RegisterOnTierDataLoaded( OnTierDataLoad );
            robotTier.RegisterOnRobotTierChanged( OnRobotTierChange );
            robotTier.RegisterOnRobotTierLimiterChanged( OnRobotTierLimiterChanged );
        }

        void OnDestroy()
        {
            if( robotRanking != null )
            {
                robotRanking.RemoveCurrentRankingChangedListener( OnCurrentRobotRankingChanged );
            }

            if( robotTier != null )
            {
                robotTier.UnregisterOnRobotTierChanged( OnRobotTierChange );
            }

            if( robotTier != null )
            {
                robotTier.UnregisterOnRobotTierLimiterChanged( OnRobotTierLimiterChanged );
            }
        }

        void OnTierDataLoad(List<float> tierData, List<uint> tierDataCPU, List<uint> tierDataMinCPU, List<string> tierDataPretty)
        {
            _localTierDataRating = tierData;
            _localTierDataCPU = tierDataCPU;

            StoreTierBoundsInfo();
        }

        void OnRobotTierChange( uint robotTier )
        {
            _localCurrentTier = robotTier;
            StoreTierBoundsInfo();
        }

        void OnRobotTierLimiterChanged(bool robotRatingLimited)
        {
            // Only stores the mode; the slider switches on the next ranking change or tier update.
            _robotRatingLimited = robotRatingLimited;
        }

        void OnCurrentRobotRankingChanged( float currentRanking, uint currentCPU )
        {
            _localCurrentRobotRanking = currentRanking;
            _localCurrentRobotCPU     = currentCPU;
            UpdateHUD();
        }

        void StoreTierBoundsInfo()
        {
            // Needs the tables loaded and a known tier within them; the CPU table is read with the
            // same index, so it must be at least as long as the rating table.
            if( _localTierDataRating != null && _localCurrentTier != uint.MaxValue && _localCurrentTier <= _localTierDataRating.Count )
            { 
                //Update tier local info
                _localNumTiers = (uint)_localTierDataRating.Count;
                // Tier 1 keeps a lower bound of 0; higher tiers take the previous tier's upper
                // bound, so tier 3 spans entries 1 to 2 of each table.
                _tierRRBoundMin = 0;
                _tierCPUBoundMin = 0;
                _tierRRBoundMax = _localTierDataRating[(int)_localCurrentTier - 1];
                _tierCPUBoundMax = _localTierDataCPU[(int)_localCurrentTier - 1];

                if( _localCurrentTier > 1 )
                {
                    _tierRRBoundMin = _localTierDataRating[(int)_localCurrentTier - 2];
                }
                if( _localCurrentTier > 1 )
                {
                    _tierCPUBoundMin = _localTierDataCPU[(int)_localCurrentTier - 2];
                }

                //Call back any other functions that need this info
                OnCurrentRobotRankingChanged(_localCurrentRobotRanking, _localCurrentRobotCPU);
            }
        }

        void UpdateHUD()
        {
            if(_robotRatingLimited)
            {
                if( _localCurrentRobotRanking != float.MaxValue )
                {
                    // Each tier gets an equal band, and the value is the band's start plus the
                    // ranking's share of it: 4 tiers, tier 2, bounds 100 to 300 and ranking 200
                    // give 0.25 + 0.25 * 100 / 200 = 0.375.
                    float tierWidth = 1 / (float)_localNumTiers;
                    float startOfTierOffset = (tierWidth) * ((float)_localCurrentTier - 1);
                    float tierOffset = tierWidth / (_tierRRBoundMax - _tierRRBoundMin) * (float)(_localCurrentRobotRanking - _tierRRBoundMin);
                    float sliderValue = startOfTierOffset + tierOffset;

                    currentRRSlider.value = sliderValue;
                }
            }
            else
            {
                if( _localCurrentRobotCPU != uint.MaxValue )
                {
                    // Same banding as the ranking branch, using the tier's cached CPU bounds
                    // instead.
                    float tierWidth = 1 / (float)_localNumTiers;
                    float startOfTierOffset = (tierWidth) * ((float)_localCurrentTier - 1);
                    float tierOffset = tierWidth / (_tierCPUBoundMax - _tierCPUBoundMin) * (_localCurrentRobotCPU - _tierCPUBoundMin);
                    float sliderValue = startOfTierOffset + tierOffset;

                    currentRRSlider.value = sliderValue;
                }
            }
        }
    }
}
