/*
 * Serializable inspector data for the rail gun crosshair. It holds big and little variants, each
 * with its sprite groups and charge cells, plus alpha levels, the offset at minimum accuracy and
 * the charging colour.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class RailGunCrosshairInfo
{
    [Serializable]
    public class CrossHairInfo
    {
        public GameObject[] transparencyParents;
        public GameObject moveableSpritesParent;
        public GameObject chargeParent;
        public UISprite[] chargedCells;

        private UISprite _chargeBarSpr;
        internal UISprite ChargeBarSprite
        {
            get
            {
                // The charge bar sprite is looked up on first access and cached, so chargeParent
                // must be set by then.
                if (_chargeBarSpr == null)
                {
                    _chargeBarSpr = chargeParent.GetComponent<UISprite>();
                }

                return _chargeBarSpr;
            }
        }
    }

    public GameObject bigParent;
    public GameObject littleParent;
    public CrossHairInfo bigInfo;
    public CrossHairInfo littleInfo;
    public float idleAlpha = 0.2f;
    public float activeAlpha = 0.4f;
    public float offsetAtMinAccuracy = 60f;
    public Color chargingColour = Color.blue;
    [Obsolete] public Color chargedColour = Color.white;
}
