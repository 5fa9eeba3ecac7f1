/*
 * Drives a HUD gauge for CPU use. A label shows used, maximum and free CPU plus the selected
 * cube's cost, one slider fills by used over maximum, and a second slider's width marks the
 * current tier's minimum CPU while its fill shows progress toward it. Start subscribes to CPU,
 * tier-data, tier, selected-cube and mirror-mode events, and OnDestroy removes the CPU, tier, cube
 * and mirror handlers. Each handler stores its new value in fields and then calls UpdateHUD, which
 * redraws from all the stored state at once.
 */
using UnityEngine;
using System.Collections.Generic;
using Svelto.IoC;

namespace Mothership
{
    public sealed class HUDCPUPowerGauge : MonoBehaviour
    {
        #region Public properties
        public UILabel cpuPowerLabel;
        public UISlider cpuPowerSlider;
        public UISlider cpuMinSlider;
        public Color validColor = Color.white;
        public Color invalidColor = new Color(0.9137f, 0.0f, 0.0f);
        #endregion

        #region Private properties
        /// <summary>
        /// Shared by all instances; Awake increments it so each gauge gets its own id, which the
        /// warning in UpdateMinCPUDisplay logs next to the latest id handed out.
        /// </summary>
        static int _internalAvailableId;
        int _internalId;
        uint _cpuMax;
        uint _cpuUsed;
        uint _currentTier = 1;
        uint _localMinCPU = 1;
        float _localCPUMultiplier = 1;
        List<uint> _minCPU;
        /// <summary>
        /// Computed as long so an over-budget build gives a negative value instead of wrapping: max
        /// 100 and used 120 give -20.
        /// </summary>
        long FreeCPU { get { return (long)_cpuMax - _cpuUsed; } }
        #endregion

        #region Dependencies
        [Inject(optional = true)]
        internal ICPUPower      cpuPower      { private get; set; }
        [Inject(optional = true)]
        internal ITierData      tierData      { private get; set; }
        [Inject(optional = true)]
        internal IRobotTier     robotTier     { private get; set; }
        [Inject(optional = true)]
        internal ICubeHolder    cubeHolder    { private get; set; }
        [Inject(optional = true)]
        internal ICubeCatalog   cubeCatalog   { private get; set; }
        [Inject(optional = true)]
        internal MirrorMode     mirrorMode    { private get; set; }
        #endregion

        void Awake()
        {
            _internalId = ++_internalAvailableId;
        }

        void Start()
        {
            cpuPower.RegisterOnMaxCPUChanged(OnCPUPowerChange);
            cpuPower.RegisterOnUsedCPUChanged(OnCPULoadChange);
            tierData.RegisterOnTierDataLoaded(OnTierDataLoaded);
            robotTier.RegisterOnRobotTierChanged(OnTierChanged);
            cubeHolder.OnCubeSelectedChanged += OnCubeSelectedChanged;
            mirrorMode.OnMirrorModeChanged += OnMirrorModeStateChanged;
        }

        void OnDestroy()
        {
            if( cpuPower != null )
            {
                cpuPower.UnregisterOnMaxCPUChanged(OnCPUPowerChange);
                cpuPower.UnregisterOnUsedCPUChanged(OnCPULoadChange);
            }

            if( robotTier != null )
                robotTier.UnregisterOnRobotTierChanged(OnTierChanged);

            if( cubeHolder != null )
                cubeHolder.OnCubeSelectedChanged -= OnCubeSelectedChanged;

            if( mirrorMode != null )
                mirrorMode.OnMirrorModeChanged -= OnMirrorModeStateChanged;
        }

        void OnCubeSelectedChanged(CubeTypeID iD)
        {
            UpdateHUD();
        }

        void OnMirrorModeStateChanged(bool obj)
        {
            UpdateHUD();
        }

        void OnCPUPowerChange(uint cpuPower, float multiplier)
        {
            _cpuMax = cpuPower;
            _localCPUMultiplier = multiplier;

			// Runs before UpdateHUD because the minimum-slider fill divides by the _localMinCPU
			// that this call sets.
			UpdateMinCPUDisplay();
            UpdateHUD();
        }

        void OnCPULoadChange(uint cpuLoad)
        {
            _cpuUsed = cpuLoad;
            UpdateHUD();
        }

        void OnTierDataLoaded(List<float> tierData, List<uint> tierDataCPU, List<uint> tierDataMinCPU, List<string> tierDataPretty)
        {
            // Only stores the per-tier minimums; the minimum slider picks them up on the next
            // max-CPU or tier change.
            _minCPU = tierDataMinCPU;
        }

        void OnTierChanged(uint currentTier)
        {
            _currentTier = currentTier;

            UpdateMinCPUDisplay();
            UpdateHUD();
        }

        void UpdateHUD()
        {
            //Update CPU Load
            cpuPowerLabel.text = GetCPULoadString();
            if( _cpuUsed > _cpuMax )
            {
                cpuPowerLabel.color = invalidColor;
            }
            else
            {
                cpuPowerLabel.color = validColor;
            }
            // The fill is used over maximum clamped to 0..1, so 1500 of 1000 shows full while the
            // label turns the invalid color.
            cpuPowerSlider.value = Mathf.Clamp01( (float)_cpuUsed / _cpuMax );

            //Update slider showing bound for tier
            if( _localMinCPU != 0 )
            {
                // Guarded because _localMinCPU is 0 until tier data has arrived; for example, used
                // 300 against a minimum of 600 fills half.
                cpuMinSlider.value = Mathf.Clamp01( (float)_cpuUsed/ _localMinCPU );
            }
        }

        void UpdateMinCPUDisplay()
        {
            if( _minCPU != null )
            {
                // Tiers are 1-based, so tier 1 reads index 0.
                _localMinCPU = _minCPU[(int)_currentTier - 1];
            }
            else
            {
                _localMinCPU = 0;
            }

            float mintScalar = 0;
            if( (float)_cpuMax > 0 )
            {
                // The slider's width is the minimum as a share of the maximum, e.g. 500 of 2000
                // scales x to 0.25; with no maximum yet it collapses to 0.
                mintScalar = Mathf.Clamp01( (float)_localMinCPU / _cpuMax );
            }
            try
            {
                cpuMinSlider.transform.localScale = new Vector3( mintScalar, 1, 1);
            }
            catch(System.Exception)
            {
                Utility.Console.LogWarning("*-*-*-*-*-*-*-*-*-*-*-*-**-*-*-*-*-*-*-*-*-*-*-*");
                Utility.Console.LogWarning("Crash in HUDCPUPowerGauge. Internal id " + _internalId + " current id" + _internalAvailableId );
            }

        }
            
        string GetCPULoadString()
        {
            CubeTypeData currentSelectedCube = cubeCatalog.CubeTypeDataOf( cubeHolder.selectedCubeID );
            string maxCPUString = TextFormattingUtility.ToStringWithSpacing(_cpuMax);
            string cpuRemainingString = string.Format("{0} left, {1} for cube", TextFormattingUtility.ToStringWithSpacing(FreeCPU), currentSelectedCube.cubeData.cpuRating);
            if(mirrorMode.IsEnabled)
            {
                cpuRemainingString += " x2";
            }

            // The first matching branch wins. Too little free CPU for one cube takes the first
            // tag; with mirror mode on, enough for one cube but not two takes the second, e.g.
            // free 80 and cost 50; otherwise exactly zero free also takes the second tag. Each
            // wraps the text in a color tag closed by [-].
            if ( FreeCPU < currentSelectedCube.cubeData.cpuRating )
            {
                cpuRemainingString = "[ff0000]" + cpuRemainingString + "[-]";
            }
			else if(mirrorMode.IsEnabled && FreeCPU < (currentSelectedCube.cubeData.cpuRating*2))
            {
                cpuRemainingString = "[ffff00]" + cpuRemainingString + "[-]";
            }
            else if(FreeCPU == 0)
            {
                cpuRemainingString = "[ffff00]" + cpuRemainingString + "[-]";
            }
            else if(FreeCPU < 0)
            {
                cpuRemainingString = "[ff0000]" + cpuRemainingString + "[-]";
            }

            string cpuString = TextFormattingUtility.ToStringWithSpacing(_cpuUsed) + "/" + maxCPUString;
            if(_localCPUMultiplier > 1)
            {
                // The multiplier is shown only when above 1 and is truncated for display, so 2.5
                // shows as X 2.
                cpuString = cpuString + " X " + TextFormattingUtility.ToStringWithSpacing((int)_localCPUMultiplier);
            }
            return cpuString + " pFLOPS (" + cpuRemainingString + ")";
        }
    }
}
