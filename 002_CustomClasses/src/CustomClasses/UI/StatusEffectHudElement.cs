/*
 * One status-effect slot: an icon with a drop shadow, a draining fill bar, a countdown and a name
 * label, animated by a two-state machine. ShowOrUpdate fills in the effect and enters Normal, in
 * which FadeUpdate scales the slot in and fades the name label. OnTimerTick updates fill and text
 * and switches to FadingOut when the effect's time runs out. After that, FadeUpdate shrinks the
 * slot and reports when it can be removed. OutlineUtil supplies the shadow copies.
 */
using CustomClasses.Utils;

using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.UI
{
    class StatusEffectHudElement : MonoBehaviour
    {
        const float _effectJustAddedTextPresentationTime = 1.25f;
        const float _effectJustAddedTextFadingOutTime = 1f;

        [SerializeField] Text _timer;
        [SerializeField] Image _effectIcon;
        [SerializeField] Image _progressBarFill;
        [SerializeField] Image[] _colouredElementsDark;
        [SerializeField] Text _effectJustAddedText;

        Vector2 _initialEffectIconSizeDelta;
        
        Image _effectIconShadow;
        string _effectName = string.Empty;
        StatusEffectHud _statusEffectHud;
        Vector3 _originalLocalScale;

        float _effectDurationTime = -1f;
        float _effectEndTime = 0f;
        TimeType _timeType = TimeType.NetworkTime;


        /// <summary>
        /// Starts in FadingOut so a fresh slot is treated as hidden until ShowOrUpdate switches it
        /// to Normal.
        /// </summary>
        StatusEffectHudElementState _state = StatusEffectHudElementState.FadingOut;
        float _stateStartTime;
        float _fadeAmount;
        float _effectJustAddedTextAlpha;

        internal bool EndsOnPlayerDestruction { get; private set; }

        /// <summary>
        /// The effect started at end time minus duration, so this is time elapsed since then: with
        /// duration 10 and end at 30, at time 23 it gives 3.
        /// </summary>
        private float TimePassed => _timeType.Resolve() + _effectDurationTime - _effectEndTime;
        private float TimeLeft => _effectEndTime - _timeType.Resolve();
        /// <summary>
        /// Fraction of the effect used up: with 4 of 10 seconds left it is 0.6.
        /// </summary>
        private float ProgressRatio => 1f - TimeLeft / _effectDurationTime;

        void Awake()
        {
            _originalLocalScale = this.transform.localScale;

            if (_effectIcon != null)
            {
                // The shadow is a half-transparent black copy of the icon, offset down and right,
                // inserted before it so it draws behind.
                _effectIconShadow = OutlineUtil.CreateOutlineImage(_effectIcon, new Vector3(1.5f, -1.5f, 0f), Color.black * .5f);
                _initialEffectIconSizeDelta = _effectIcon.rectTransform.sizeDelta;
            }
        }

        internal void SetState(StatusEffectHudElementState state)
        {
            // Repeated calls with the current state do nothing, so the text objects are toggled
            // only on a change.
            if (_state == state)
                return;

            _state = state;

            switch (_state)
            {
                case StatusEffectHudElementState.Normal:
                    if (_effectJustAddedText != null)
                        _effectJustAddedText.gameObject.SetActive(true);
                    if (_timer != null)
                        _timer.gameObject.SetActive(true);
                    break;

                case StatusEffectHudElementState.FadingOut:
                    if (_effectJustAddedText != null)
                        _effectJustAddedText.gameObject.SetActive(false);
                    if (_timer != null)
                        _timer.gameObject.SetActive(false);
                    break;
            }
        }

        internal void Initialize(StatusEffectHud statusEffectHud)
        {
            _statusEffectHud = statusEffectHud;
        }

        internal void ShowOrUpdate(Sprite icon, Color iconColor, Color fillColor, string name, float effectDuration, float effectEndTime, bool endsOnPlayerDestroyed, TimeType timeType)
        {
            _effectName = name;
            EndsOnPlayerDestruction = endsOnPlayerDestroyed;

            bool hasIcon = icon != null;

            if (_effectIcon != null)
            {
                _effectIcon.gameObject.SetActive(hasIcon);
                _effectIcon.sprite = icon;

                if (_effectIconShadow != null)
                {
                    _effectIconShadow.gameObject.SetActive(hasIcon);
                    _effectIconShadow.sprite = icon;
                }

                if (hasIcon)
                {
                    _effectIcon.color = iconColor;
                }

                ResizeIcons(icon);
            }

            // Keeps the longest duration seen since the last recycle, so refreshing with a shorter
            // duration leaves the progress scale unchanged.
            if (_effectDurationTime < effectDuration) _effectDurationTime = effectDuration;
            _effectEndTime = effectEndTime;
            _timeType = timeType;

            // On a fresh or recycled slot the state is still FadingOut here, so this returns at
            // once and the fill and text first update on the HUD's next timer tick.
            OnTimerTick();

            if (_progressBarFill != null)
            {
                _progressBarFill.color = fillColor;
            }

            if (_timer != null)
            {
                // The timer is a gray with the brightness of the strongest channel of the inverted
                // fill: fill (0.2, 0.6, 0.9) inverts to (0.8, 0.4, 0.1) and gives gray 0.8, fully
                // opaque.
                Color timerColor = Color.white - fillColor;
                timerColor.a = 1f;

                float maxColorChannel = 0f;
                for (int i = 0; i < 3; i++)
                {
                    if (timerColor[i] > maxColorChannel)
                        maxColorChannel = timerColor[i];
                }
                for (int i = 0; i < 3; i++)
                {
                    timerColor[i] = maxColorChannel;
                }

                _timer.color = timerColor;
            }

            foreach (var colorElement in _colouredElementsDark)
            {
                // Each dark element gets three parts gray to one part fill color.
                colorElement.color = Color.Lerp(Color.gray, fillColor, 0.25f);
            }

            SetState(StatusEffectHudElementState.Normal);
        }

        void ResizeIcons(Sprite sprite)
        {
        }

        internal void OnRecycled()
        {
            _effectIcon.sprite = null;
            _effectName = string.Empty;

            _effectDurationTime = -1f;
            _effectEndTime = 0f;
            _timeType = TimeType.NetworkTime;

            // Set directly rather than through SetState, so the text objects keep their active
            // flags until the next ShowOrUpdate switches to Normal.
            _state = StatusEffectHudElementState.FadingOut;
        }

        internal void FadeUpdate(float deltaTime, out bool needsRemoval)
        {
            needsRemoval = false;
            switch (_state)
            {
                case StatusEffectHudElementState.Normal:
                    _fadeAmount += deltaTime * 2f;
                    _fadeAmount = Mathf.Clamp01(_fadeAmount);

                    // Fading in at 2 per second, with the factor times 4, the slot reaches full
                    // scale after 0.125 seconds; the scale never drops below 5%.
                    this.transform.localScale = _originalLocalScale * Mathf.Clamp(_fadeAmount * 4f, 0.05f, 1f);


                    float timePassed = TimePassed;
                    // The name label stays opaque for 1.25 seconds after the effect began, then
                    // fades over one second: at 1.75 seconds its alpha is 0.5.
                    float textAlpha = 1f - Mathf.Clamp01((timePassed - _effectJustAddedTextPresentationTime) / _effectJustAddedTextFadingOutTime);

                    if (_effectJustAddedText != null)
                    {
                        _effectJustAddedText.color = new Color(1f, 1f, 1f, textAlpha);
                    }

                    break;

                case StatusEffectHudElementState.FadingOut:
                    // Fading out at 4 per second, a fully shown slot reaches the removal threshold
                    // of 0.025 after about 0.24 seconds.
                    _fadeAmount -= deltaTime * 4f;
                    _fadeAmount = Mathf.Clamp01(_fadeAmount);

                    this.transform.localScale = _originalLocalScale * Mathf.Clamp(_fadeAmount, 0.025f, 1f);

                    if (_fadeAmount <= 0.025f)
                    {
                        needsRemoval = true;
                    }

                    break;
            }
        }

        internal void OnTimerTick()
        {
            if(_state == StatusEffectHudElementState.FadingOut)
            {
                return;
            }

            float progressRatio = Mathf.Clamp01(ProgressRatio);

            if (_progressBarFill != null)
            {
                // The fill drains as the effect runs: 0.6 used leaves 0.4 filled.
                _progressBarFill.fillAmount = 1f - progressRatio;
            }
            if (_timer != null)
            {
                // Holding either Alt key swaps the two labels, putting the name in the timer and
                // the remaining time in the name label.
                if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                {
                    _timer.text = _effectName;
                    _effectJustAddedText.text = GuiUtilities.FormatTime(TimeLeft);
                }
                else
                {
                    _timer.text = GuiUtilities.FormatTime(TimeLeft);
                    _effectJustAddedText.text = _effectName;
                }
            }

            // Time has run out, so the slot starts fading; the HUD removes it when the fade
            // completes.
            if (progressRatio >= 1f)
            {
                SetState(StatusEffectHudElementState.FadingOut);
            }
        }
    }

    public static class OutlineUtil
    {

        /// <summary>
        /// Clones the text as a colored copy at the given offset, then moves the original under the
        /// copy, keeping its world position, so the original draws on top and follows the copy when
        /// it moves.
        /// </summary>
        public static Text CreateOutlineText(Text baseText, Vector3 offset, Color color)
        {
            Text outText = (Object.Instantiate(baseText.gameObject) as GameObject).GetComponent<Text>();
            outText.color = color;

            Transform baseTransform = baseText.transform;
            RectTransform outTransform = outText.rectTransform;

            outTransform.SetParent(baseTransform.parent);
            outTransform.localPosition = baseTransform.localPosition + offset;

            baseTransform.SetParent(outTransform);

            return outText;
        }

        public static Image CreateOutlineImage(Image baseImage, Vector3 offset, Color color)
        {
            Image outImage = (Object.Instantiate(baseImage.gameObject) as GameObject).GetComponent<Image>();
            outImage.color = color;

            Transform baseTransform = baseImage.transform;
            RectTransform outTransform = outImage.rectTransform;

            outTransform.SetParent(baseTransform.parent);
            // Taking the original's sibling index pushes the original one place later, so the copy
            // draws behind it.
            outTransform.SetSiblingIndex(baseTransform.GetSiblingIndex());
            outTransform.localPosition = baseTransform.localPosition + offset;
            outTransform.localScale = baseTransform.localScale;

            return outImage;
        }
    }
}
