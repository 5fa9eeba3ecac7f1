/*
 * Draws a horizontal tier gauge on the HUD. When tier data arrives it clones one marker sprite and
 * one label per tier from prototype widgets. It spreads them evenly across the screen width and
 * gives the current robot tier's marker and label the active colour. Tier data and tier changes
 * arrive through callbacks registered in Start. Update re-runs the layout only after the screen
 * size changes, and only once data has loaded, because the layout needs the tier count.
 */
using Svelto.IoC;
using System.Collections.Generic;
using UnityEngine;

namespace Mothership
{
    public sealed class HUDRobotTierGauge : MonoBehaviour
    {
        public int         tierSpriteHeight     = 8;
        public int         leftBorder           = 24;
        public int         rightBorder          = 24;
        public int         gap                  = 1;
        /// <summary>
        /// Added to the x of each wedge's right end to place that wedge's label; the default of -4
        /// pulls the label a little to the left of the wedge's end.
        /// </summary>
        public int         endTierNumberNudge   = -4;
        public Color       inactiveTierColor    = Color.white;
        public Color       activeTierColor      = Color.blue;
        public UISprite    tierMarkerSprite;
        public UILabel     tierValueLabel;

        const float        MAX_ROBOT_RANKING    = 15;

        /// <summary>
        /// One-based tier to highlight. Starting at 1 means the first marker shows as active until
        /// a tier change arrives.
        /// </summary>
        float              _localRobotTier      = 1;
        /// <summary>
        /// Screen size at the last layout; Update compares the current size against these values to
        /// detect a resolution change.
        /// </summary>
        int                _lastResolutionWidth;
        int                _lastResolutionHeight;

        #region Injections
        [Inject(true)] internal ITierData tierData    { private get; set; }
        [Inject(true)] internal IRobotTier robotTier  { private get; set; }
        #endregion

        void Start()
        {
            // The gauge stays empty until tier data loads. A tier change that comes before the
            // data only stores the tier, because there are no markers yet to recolour.
            tierData.RegisterOnTierDataLoaded(OnTierDataLoad);
            robotTier.RegisterOnRobotTierChanged(OnRobotTierChange);
        }
        List<UISprite>    tierMarkerSprites = new List<UISprite>();
        List<UILabel>     tierNumberLabels  = new List<UILabel>();
        List<float>       _localTierRobotRating;
        List<string>      _localTierPretty;

        void Update()
        {
            // if any resolution changes, rebuild the gauge
            if (_localTierRobotRating != null)
            {
                // Any change in width or height triggers a full re-layout. UpdateGaugePositions
                // refreshes the stored size when it finishes, so this fires once per change.
                if (_lastResolutionWidth != Screen.width || _lastResolutionHeight != Screen.height)
                    UpdateGaugePositions();
            }
        }

        void OnTierDataLoad(List<float> tierData, List<uint> tierDataCPU, List<uint> tierDataMinCPU, List<string> tierPretty)
        {
            // Only the count of the ratings and the pretty names are used; the CPU lists are
            // ignored. The pretty list needs at least as many entries as the ratings, since labels
            // index it with the same i.
            _localTierRobotRating = tierData;
            _localTierPretty = tierPretty;

            // The clones must exist before positioning, because UpdateGaugePositions indexes the
            // clone lists by tier.
            InitializeGauge();
            UpdateGaugePositions();
        }

        void InitializeGauge()
        {
            // One marker and one label per tier, each parented under its prototype's parent. The
            // marker's scale is forced to one, while the label copies the prototype's scale.
            for (int i = 0; i < _localTierRobotRating.Count; ++i)
            {
                // Make a clone
                GameObject markerClone = (GameObject) Instantiate(tierMarkerSprite.gameObject);
                UISprite newMarkerSprite = markerClone.GetComponent<UISprite>();

                // set parent grids spec
                newMarkerSprite.transform.parent = tierMarkerSprite.transform.parent;
                newMarkerSprite.transform.localScale = Vector3.one;

                tierMarkerSprites.Add(newMarkerSprite);

                // label clone
                GameObject labelClone = (GameObject) Instantiate(tierValueLabel.gameObject);
                UILabel newLabel = labelClone.GetComponent<UILabel>();

                // set parent grids spec
                newLabel.transform.parent = tierValueLabel.transform.parent;
                newLabel.transform.localScale = tierValueLabel.transform.localScale;
                newLabel.text = _localTierPretty[i];

                tierNumberLabels.Add(newLabel);
            }

            // disable protos
            tierMarkerSprite.gameObject.SetActive(false);
            // The prototypes are hidden rather than destroyed because UpdateGaugePositions still
            // reads their local positions as the starting point of the gauge.
            tierValueLabel  .gameObject.SetActive(false);
        }

        /// <summary>
        /// Worked example: a Screen.width of 1024 with 24-pixel borders leaves 976. With 4 tiers,
        /// integer division gives 244 per wedge, dropping any remainder. Each marker is then 243
        /// wide (244 minus the 1-pixel gap). Markers start at x0, x0+245, x0+490 and x0+735, and
        /// the first label sits at x0+244-4 = x0+240.
        /// </summary>
        void UpdateGaugePositions()
        {
            //total space to work with
            int totalPixels       = Screen.width - leftBorder - rightBorder;
            //width of each  wedge
            float widthPerRobots    = totalPixels / _localTierRobotRating.Count;

            // Layout starts from the hidden marker prototype's local position, so moving that
            // prototype moves the whole gauge.
            Vector3 tierPos = tierMarkerSprite.transform.localPosition;

            //loop through, positioning and resizing wedges and their labels
            for (int i = 0; i < _localTierRobotRating.Count; ++i)
            {
                //resize and position wedge
                UISprite markerSprite = tierMarkerSprites[i];
                markerSprite.transform.localPosition = tierPos;
                markerSprite.SetDimensions((int) (widthPerRobots - gap), tierSpriteHeight);

                // update for next wedge
                tierPos.x += widthPerRobots;

                UILabel label = tierNumberLabels[i];

                Vector3 labelPos = tierValueLabel.transform.localPosition;
                // Only x changes here; y and z come from the label prototype. At this point
                // tierPos.x already points at this wedge's right end.
                labelPos.x = tierPos.x + endTierNumberNudge;
                label.transform.localPosition = labelPos;

                // update for next label
                tierPos.x += gap;
            }

            // Recolours after every layout so that newly created clones pick up the current tier.
            UpdateRobotTierOnGauge();

            _lastResolutionWidth = Screen.width;
            _lastResolutionHeight = Screen.height;
        }

        void OnRobotTierChange(uint tier)
        {
            // The uint tier is stored as a float and matched against one-based marker positions
            // when recolouring.
            _localRobotTier = tier;
            UpdateRobotTierOnGauge();
        }

        void UpdateRobotTierOnGauge()
        {
            for (int i = 0; i < tierMarkerSprites.Count; ++i)
            {
                // Markers are one-based against the tier: tier 3 activates index 2. A tier outside
                // 1..Count leaves every marker inactive.
                if (i + 1 == _localRobotTier)
                {
                    tierMarkerSprites[i].color = activeTierColor;
                    tierNumberLabels[i].color = activeTierColor;
                }
                else
                {
                    tierMarkerSprites[i].color = inactiveTierColor;
                    tierNumberLabels[i].color = inactiveTierColor;
                }
            }
        }
    }
}
