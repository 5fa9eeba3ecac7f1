using Framework.Tick;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses
{
	internal class WidgetWrapperUnity : IWidgetWrapper
	{
		private Graphic _widget;
		public WidgetWrapperUnity(Graphic widget)
		{
			_widget = widget;
		}

		public string name {
			get {
				return _widget.name;
			}
		}

		public Color color {
			get {
				return _widget.color;
			}
            set {
                _widget.color = value;
            }
        }
	}

    internal class WidgetWrapperNGUI : IWidgetWrapper
    {
        private UIWidget _widget;
        public WidgetWrapperNGUI(UIWidget widget)
        {
            _widget = widget;
        }

        public string name {
            get {
                return _widget.name;
            }
        }

        public Color color {
            get {
                return _widget.color;
            }
            set {
                _widget.color = value;
            }
        }
    }

    // A Unity or NGUI widget blinker
    internal class UIWidgetBlinker : ILateTickable
    {
        #region Variable Declerations
        private IWidgetWrapper _widget;
        private Color _originalColor;

        private float _blinkRate = 4f;
        private float _blinkDuration = 5f;
        private float _blinkingOffset;
        private float _maxBlinkValue = 1f;
        private float _blinkingTime = float.MaxValue;
        private bool _currentlyBlinking;

        private Color _blinkColor = Color.yellow;

        /// <summary>
        /// Sentinel for "not blinking": any blink time at this value is past every possible
        /// duration, so LateTick takes the idle branch.
        /// </summary>
        private const float ALMOST_MAX = float.MaxValue;
        #endregion

        public bool IsBlinking {
            get {
                return _currentlyBlinking;
            }
        }


        #region Constructors
        // Large block with all the constructors on it, just grouping them together
        #region Overload Resolution
        // One below for Unity. Second one for NGUI widgets.
        // Make copy for both constructors, cuz overload resolution doesn't play very well,
        // without those undesired problems.
        private UIWidgetBlinker(IWidgetWrapper widget)
        {
            _widget = widget;
            _originalColor = widget.color;
        }

        private UIWidgetBlinker(IWidgetWrapper widget, float blinkDuration, float blinkRate, float maxBlinkValue = 1f) : this(widget)
        {
            // A negative duration means blink forever; it is stored as the sentinel, so the blink
            // time can never exceed it while counting up.
            if (blinkDuration >= ALMOST_MAX)
            {
                blinkDuration = ALMOST_MAX;
            }
            if (blinkDuration < 0f)
            {
                blinkDuration = ALMOST_MAX;
            }
            _blinkDuration = blinkDuration;
            _blinkRate = blinkRate;
            _maxBlinkValue = maxBlinkValue;
        }
        #endregion

        // Unity Standard GUI constructors (Unity 5.2)
        public UIWidgetBlinker(Graphic unityWidget) : this(new WidgetWrapperUnity(unityWidget)) {}

		// Unity Standard GUI with blink time setting constructor.
		public UIWidgetBlinker(Graphic unityWidget, float blinkDuration, float blinkRate, float maxBlinkValue = 1f) : this(new WidgetWrapperUnity(unityWidget), blinkDuration, blinkRate, maxBlinkValue) {}


        // NGUI Widget constructors (NGUI 3.x)
        public UIWidgetBlinker(UIWidget widget) : this(new WidgetWrapperNGUI(widget)) {}


        // NGUI Widget with blink time settings constructor.
        public UIWidgetBlinker(UIWidget widget, float blinkDuration, float blinkRate, float maxBlinkValue = 1f) : this(new WidgetWrapperNGUI(widget), blinkDuration, blinkRate, maxBlinkValue) {}
        #endregion

        #region Public Methods

        public void SetOriginalColor (Color col) {
            _originalColor = col;
        }
        public Color GetOriginalColor () {
            return _originalColor;
        }
        public void SetBlinkingColor (Color col) {
            _blinkColor = col;
        }
        public Color GetBlinkingColor () {
            return _blinkColor;
        }
        public void SetBlinkingOffset (float offset) {
            _blinkingOffset = offset;
        }
        /// <summary>
        /// Blink time counts up from minus the bonus, so a bonus of 2 with a duration of 5 makes
        /// this run last about 7 seconds.
        /// </summary>
        public void StartBlinking (float oneTimeDurationBonus = 0f)
        {
            _blinkingTime = -oneTimeDurationBonus;
        }
        /// <summary>
        /// Parks the timer past the duration; the next LateTick restores the original colour once.
        /// </summary>
        public void StopBlinking ()
        {
            _blinkingTime = ALMOST_MAX;
        }

        #endregion

        #region Tick Methods

        /// <summary>
        /// The phase comes from absolute game time plus the offset, not from time since the blink
        /// started, so blinkers sharing an offset stay in step.
        /// </summary>
        public void LateTick(float deltaSec)
        {
            if (_blinkingTime <= _blinkDuration)
            {
                // A bit of a hack, a bool to say hey, I'm running blink routines.
                // I don't trust the blink end checks, when I change the source objects color.
                _currentlyBlinking = true;

                _blinkingTime += deltaSec;

                // Unscaled time is the closest thing we have to a time in which the game is always playing, EVEN if the physics
                // are paused.
                if (WorldSwitching.GetGameState() == GameState.SimulationReplay) {
                    // The frame delta is reused here as the phase; in a replay unscaled time keeps
                    // the blink moving while simulation time may be paused.
                    deltaSec = Time.unscaledTime + _blinkingOffset;
                } else {
                    deltaSec = TimeC.timeSinceLevelLoad + _blinkingOffset;
                }

                // PingPong runs 0 to the max and back, so at rate 4 and max 1 a full
                // bright-and-back cycle takes half a second; clamping keeps a max above 1 from
                // overshooting the blink colour.
                float blinkTime = Mathf.Clamp01(Mathf.PingPong(deltaSec * _blinkRate, _maxBlinkValue));
                _widget.color = Color.Lerp(_originalColor, _blinkColor, blinkTime);

                _currentlyBlinking = true;
            }
            else if (_currentlyBlinking)
            {
                // This reason that I'm not making this a NEW bool variable for this,
                // Is because I don't want it to execute this clause EVERY single frame after the blink duration.
                // A boolean like this allows it to only do this effect once.
                _widget.color = _originalColor;
                _currentlyBlinking = false;
            }
        }
        #endregion
    }
}
