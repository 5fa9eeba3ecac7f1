/*
 * Nano beam crosshair that shows a range indicator while the controller reports a valid target in
 * range. It tints the indicator in one colour for friendly targets and another for enemies.
 * UpdateSpriteColour first runs the base colouring, then acts on the indicator only when the
 * in-range status has changed since the previous call. It fetches the indicator's child sprites
 * once on first use and caches them. It skips recolouring when the colour matches the one last
 * applied.
 */
namespace Simulation
{
    internal sealed class CrosshairNanoBeam : CrosshairBase
    {
        public CrosshairNanoBeam(UnityEngine.GameObject colourParent, UnityEngine.GameObject moveParent, CrosshairController crosshairController, CrosshairWidget crosshairWidget)
            : base(colourParent, moveParent, crosshairController, crosshairWidget)
        {
            _crosshairInfo = crosshairWidget.NanoBeamCrosshair;
        }

        /// <summary>
        /// Overrides the base behaviour with an empty body.
        /// </summary>
        internal override void UpdateIsAimingAtEnemy()
        { }

        internal override void UpdateSpriteColour()
        {
            base.UpdateSpriteColour();

            TargetType targetType;
            bool isFriendly;
            bool isValidTarget = _crosshairController.IsValidTargetAndInRange(out targetType, out isFriendly, false, true);

            // _oldInRangeStatus starts false, so the first call that finds a valid target
            // activates the indicator, and later calls do nothing until the status flips.
            if (_oldInRangeStatus != isValidTarget)
            {
                _crosshairInfo.RangeIndicator.SetActive(isValidTarget);
                if (_indicatorSprites == null)
                {
                    _indicatorSprites = _crosshairInfo.RangeIndicator.GetComponentsInChildren<UISprite>();
                }
                // The colour is set even when the indicator has just been hidden, so the sprites
                // already carry it when it reappears.
                if (isFriendly)
                {
                    SetRangeIndicatorColours(CrosshairColours.NanoRangeIndicatorFriendlyColor);
                }
                else
                {
                    SetRangeIndicatorColours(CrosshairColours.NanoRangeIndicatorEnemyColor);
                }
                _oldInRangeStatus = isValidTarget;
            }

            // Set on every call, whatever the target state.
            DamageLabelCooldown.Cooldown = 0.025f;
        }

        private void SetRangeIndicatorColours(UnityEngine.Color col)
        {
            // Skips the sprite loop when the colour equals the one last applied.
            if (col == _prevColor)
            {
                return;
            }

            foreach (UISprite sprite in _indicatorSprites)
            {
                sprite.color = col;
            }

            _prevColor = col;
        }

        private NanoBeamCrosshairInfo _crosshairInfo;
        private UISprite[] _indicatorSprites;
        private UnityEngine.Color _prevColor;
        private bool _oldInRangeStatus = false;
    }
}
