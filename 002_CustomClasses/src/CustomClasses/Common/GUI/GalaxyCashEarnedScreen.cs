/*
 * Animates a currency-earned panel in on Show and back out on Hide, driven by the time since the
 * last call. Init runs once, on the first Show, and caches the authored colours, scales and panel
 * sizes as end states. Each Update maps animTime to 0–1 factors through GetLerpValue, which climbs
 * while showing and falls 1.75 times faster while hiding. Because Hide resets the start time, the
 * same curves run in reverse. OnHide fires once the panels have faded or the component is disabled
 * while hidden.
 */
using System;
using Fabric;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.Common.GUI
{
    public class GalaxyCashEarnedScreen : MonoBehaviour
    {
        /// <summary>
        /// Lerp(0) gives the transparent copy and Lerp(1) the authored colour.
        /// </summary>
        private struct ColorSet
        {
            internal Color original;
            internal Color lerpTarget;

            public ColorSet(Color original, Color lerp)
            {
                this.original = original;
                this.lerpTarget = lerp;
            }

            internal static ColorSet CreateLerpNoAlpha(Color originalColor)
            {
                var original = originalColor;
                originalColor.a = 0f;
                return new ColorSet(original, originalColor);
            }

            public Color Lerp(float t)
            {
                return Color.Lerp(lerpTarget, original, t);
            }
        }

        /// <summary>
        /// Past this animTime the per-element tweens stop updating. With the speed-up setting
        /// enabled, that is 1.5 real seconds.
        /// </summary>
        private const float MAX_TIME = 6f; //this is actually the animation max time

        public Text title;
        public Image background;
        public Image panel1;
        public Image panel2;
        public Image gcSprite;
        public Image gcSpriteGlow;
        public Text amountDisplay;
        public float glowSpeed = 2;
        public float glowScale = 0.04f;

        private ColorSet _titleColor;
        private ColorSet _backgroundColor;
        private ColorSet _panel1Color;
        private ColorSet _panel2Color;
        private ColorSet _gcSpriteColor;
        private ColorSet _amountDisplayColor;
        private Vector3 _gcSpriteScale;
        private Vector3 _gcSpriteGlowScale;
        private Vector3 _amountDisplayScale;
        private float _panelsHeightDiff;
        private float _panel2Height;
        private Vector2 _panelWidths;
        private bool _detailSoundPlayed;
        private bool _showing;
        private float _animStartTime;
        private bool _initDone;

        public event Action OnHide;

        private void Init()
        {
            _titleColor = ColorSet.CreateLerpNoAlpha(title.color);
            _backgroundColor = ColorSet.CreateLerpNoAlpha(background.color);
            _panel1Color = ColorSet.CreateLerpNoAlpha(panel1.color);
            _panel2Color = ColorSet.CreateLerpNoAlpha(panel2.color);
            _gcSpriteColor = ColorSet.CreateLerpNoAlpha(gcSprite.color);
            _amountDisplayColor = ColorSet.CreateLerpNoAlpha(amountDisplay.color);

            _gcSpriteScale = gcSprite.transform.localScale;
            if (gcSpriteGlow)
            {
                _gcSpriteGlowScale = gcSpriteGlow.transform.localScale;
            }
            _amountDisplayScale = amountDisplay.transform.localScale;

            _panelsHeightDiff = panel1.rectTransform.sizeDelta.y - panel2.rectTransform.sizeDelta.y;
            _panel2Height = panel2.rectTransform.sizeDelta.y;
            _panelWidths = new Vector2(panel1.rectTransform.sizeDelta.x, panel2.rectTransform.sizeDelta.x);

            _initDone = true;
        }

        /// <summary>
        /// With the speed-up setting, 0.5 real seconds after the start this reports 2.0.
        /// </summary>
        private float animTime
        {
            get
            {
                if (Config.Current.Misc.SpeedUpGalaxyCashEarnedScreen)
                {
                    return (TimeC.time - _animStartTime) * 4;
                }
                else
                {
                    return TimeC.time - _animStartTime;
                }
            }
        }

        internal void Show(int gcAmount)
        {
            if (!_initDone)
            {
                // The authored values must be captured before any animation overwrites them, so
                // Init runs lazily here rather than later.
                Init();
            }

            gameObject.SetActive(true);

            amountDisplay.text = TextFormattingUtility.ToStringWithSpacing(gcAmount);

            _detailSoundPlayed = false;
            _showing = true;
            _animStartTime = TimeC.time;

            Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuIn", EventAction.PlaySound);
            // Calling Update immediately applies the zero-time state, so elements start
            // transparent and scaled to nothing instead of flashing their authored look for a
            // frame.
            Update();
        }

        internal void Hide()
        {
            if (!_showing) // Already hiding
                return;

            // Marking the detail sound as played keeps it from firing during the hide animation.
            _detailSoundPlayed = true;
            _showing = false;
            _animStartTime = TimeC.time;

            Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuOut", EventAction.PlaySound);
        }

        private void Update()
        {
            if (animTime < MAX_TIME)
            {
                // The detail sound plays once, the first frame past 0.45 animTime while showing.
                float middledTimeAt = 0.45f;
                if (animTime > middledTimeAt && !_detailSoundPlayed && _showing)
                {
                    Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuDetailNoob", EventAction.PlaySound);
                    _detailSoundPlayed = true;
                }

                title.color = _titleColor.Lerp(GetLerpValue(1.1f));
                gcSprite.color = _gcSpriteColor.Lerp(GetLerpValue(1.5f));
                amountDisplay.color = _amountDisplayColor.Lerp(GetLerpValue(1.5f));
                // Squaring the factor eases the background in slowly, then faster.
                background.color = _backgroundColor.Lerp(GetLerpValueSquared(3f, 0f, 0.3f));
                // Panel1 animates to panel2's height and then adds the authored height difference,
                // so it stays taller by the same amount throughout.
                panel1.rectTransform.sizeDelta = Vector2.Lerp(new Vector2(_panelWidths.x, 0f), new Vector2(_panelWidths.x, _panel2Height), GetLerpValueSquared(2f, 0, 0.67f)) + new Vector2(0, _panelsHeightDiff);
                panel2.rectTransform.sizeDelta = Vector2.Lerp(new Vector2(_panelWidths.y, 0), new Vector2(_panelWidths.x, _panel2Height), GetLerpValueSquared(2f, 0, 0.67f));

                // While showing, the factor is clamp(3·t − 0.9), so the sprite starts growing at t
                // = 0.3 and reaches full scale near t = 0.63.
                gcSprite.transform.localScale = Vector3.Lerp(Vector3.zero, _gcSpriteScale, GetLerpValue(3, 0.3f));
                amountDisplay.transform.localScale = Vector3.Lerp(Vector3.zero, _amountDisplayScale, GetLerpValue(3, 0.5f, 0.1f));
            }

            if (gcSpriteGlow) // animation
            {
                var timeLerp = GetLerpValue(3, 0.3f);
                // The glow pulses by |sin| times glowScale. The pulse is multiplied by timeLerp so
                // it fades along with the sprite.
                var additionalScale = 1f + Mathf.Abs(Mathf.Sin(TimeC.time * glowSpeed)) * glowScale * timeLerp;
                gcSpriteGlow.transform.localScale = Vector3.Lerp(Vector3.zero, _gcSpriteGlowScale, timeLerp) * additionalScale;
            }

            // If we're not showing the screen, we want to animate it off, no the other way around
            if (!_showing)
            {
                // Panel colours are only animated while hiding.
                panel1.color = _panel1Color.Lerp(GetLerpValue(2f, 0f, 1.1f));
                panel2.color = _panel2Color.Lerp(GetLerpValue(2, 0, 1.1f));

                // If screen is done hiding, notify listeners
                if (!IsActive())
                {
                    if (OnHide != null)
                    {
                        OnHide();
                    }
                }

                // The object is deactivated 5 animTime units after Hide.
                if (animTime > 5)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        internal bool IsActive()
        {
            // All three conditions must hold; the alpha threshold lets a nearly faded panel count
            // as inactive.
            return gameObject.activeSelf && enabled && (panel1.color.a > 0.11f);
        }

        /// <summary>
        /// While hiding with mult 2 and offsetHiding 1.1, mult becomes 3.5 and the result is 1 −
        /// clamp(3.5·t − 3.85). It stays at 1 until t = 1.1 and reaches 0 near t = 1.39.
        /// </summary>
        private float GetLerpValue(float mult = 1f, float offsetShowing = 0f, float offsetHiding = 0f)
        {
            if (!_showing)
            {
                mult *= 1.75f;
                return 1f - Mathf.Clamp01((animTime * mult) - (offsetHiding * mult));
            }
            return Mathf.Clamp01((animTime * mult) - (offsetShowing * mult));
        }

        private float GetLerpValueSquared(float mult = 1f, float offsetShowing = 0f, float offsetHiding = 0f)
        {
            var t = GetLerpValue(mult, offsetShowing, offsetHiding);
            return t * t;
        }

        /// <summary>
        /// This covers deactivation at the end of the hide and any outside disabling while hidden;
        /// a disable while showing raises nothing.
        /// </summary>
        private void OnDisable()
        {
            if (!_showing)
            {
                if (OnHide != null)
                {
                    OnHide();
                }
            }
        }
    }
}
