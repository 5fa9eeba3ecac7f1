/*
 * Animates the overclock progress bar, the level label and the awarded clock-cycle popup. A
 * three-state machine runs in Update: Ready follows the current advancement, LevelingUp fills the
 * highlight to full, and LevelUpReset drains both bars back to their minimum. Two ValueFollower
 * instances smooth the highlight and foreground fills. The foreground lags the highlight,
 * following it only after a delay. UpdateClockCycles and LevelUp are called by the presenter; they
 * set the targets and delays that Update then consumes.
 */
using System.Globalization;
using Fabric;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    public class OverclockLevelView : MonoBehaviour
    {
        private enum OverclockerAnimationState
        {
            /// <summary>
            /// Ready follows normal progress; LevelingUp fills the highlight to full; LevelUpReset
            /// drains both bars back before returning to Ready.
            /// </summary>
            Ready, LevelingUp, LevelUpReset
        }
        
        public UISprite overclockerBarForeground;
        public UISprite overclockerBarHighlight;

        public UILabel overclockLevelLabel;
        public UILabel awardedclockCyclesLabel;
        public string awardedclockCyclesAnimationName;

        public float overclockForegroundSpeedInSeconds = 5;
        public float overclockHighlightSpeedInSeconds = 1;
        public float overclockForegroundDelaySeconds = 2f;
        public string levelUpSoundName = "GUI_Overclock";
        public string levelUpAnimationName;
        /// <summary>
        /// Used to format the awarded cycle count with this culture's thousands grouping.
        /// </summary>
        protected static readonly CultureInfo SpacingFormat = CultureInfo.CreateSpecificCulture("pl-PL");

        public GameObject classicModeGui;
        public GameObject normalModeGui;

        private OverclockerAnimationState _overclockerAnimationState;

        private float _overclockerAdvancementDesiredPercentage;
        private float _overclockerHighlightMaxSpeed;
        private float _overclockerForegroundMaxSpeed;
        private ValueFollower _overclockerForegroundValueFollower;
        private ValueFollower _overclockerHighlightValueFollower;
        private float _time;
        /// <summary>
        /// The bar's empty level, taken from the highlight's initial fill; advancement is mapped
        /// onto the range from this value to 1.
        /// </summary>
        private float _overclockerBarMinFillAmount;
        /// <summary>
        /// The constant gap between the foreground and highlight fills at start, kept on every
        /// foreground target.
        /// </summary>
        private float _overclockerforegroundOffset;
        private Animation _overclockerAnimation;
        private string _awardedClockcyclesLabelInitialValue;
        private string _levelId;

        private float _responsiveness = 35f;
        /// <summary>
        /// A time after which the foreground may start following; negative means no pending
        /// foreground update.
        /// </summary>
        private float _foregroundStartUpdatetime = -1;
        /// <summary>
        /// The count of pending popup units; -1 means nothing is pending since the last popup.
        /// </summary>
        private int _awardedClockCyclesEvent = -1;

        [Inject(true)]
        internal OverclockLevelPresenter overclockLevelPresenter { private get; set; }

        private void Start()
        {
            _awardedClockcyclesLabelInitialValue = awardedclockCyclesLabel.text;
            _overclockerAnimation = GetComponent<Animation>();
            // The speeds are reciprocals of the durations, so 5 seconds gives 0.2 and 1 second
            // gives 1.
            _overclockerForegroundMaxSpeed = 1f / overclockForegroundSpeedInSeconds;
            _overclockerHighlightMaxSpeed = 1f / overclockHighlightSpeedInSeconds;
            _overclockerBarMinFillAmount = overclockerBarHighlight.fillAmount;
            // The offset and minimum fill are read from the sprites' inspector values before the
            // presenter can change the view's state.
            _overclockerforegroundOffset = overclockerBarForeground.fillAmount - overclockerBarHighlight.fillAmount;
            _overclockerForegroundValueFollower = new ValueFollower(_responsiveness, _overclockerForegroundMaxSpeed);
            _overclockerHighlightValueFollower = new ValueFollower(_responsiveness, _overclockerHighlightMaxSpeed);
            overclockLevelPresenter.RegisterView(this);

            if(LobbyClientUnity.isHalloweenBattle)
            {
                overclockerBarForeground.color = new Color(0, 0.75f, 0.025f);
            }
        }

        private void OnDestroy()
        {
            overclockLevelPresenter.UnregisterView(this);
        }
        
        private void Update()
        {
            // _time accumulates frame time and is the clock that all delay comparisons use.
            float dt = Time.deltaTime;
            _time += dt;

            switch (_overclockerAnimationState)
            {
                case OverclockerAnimationState.Ready:
                    UpdateOverclockerReadyState(dt);
                    // Popups only play in Ready, so cycles awarded during a level-up queue until
                    // the reset finishes.
                    UpdateAwardedClockCyclesEvents();
                    break;
                case OverclockerAnimationState.LevelUpReset:
                    UpdateOverclockerLevelUpResetState(dt);
                    break;
                case OverclockerAnimationState.LevelingUp:
                    UpdateOverclockerLevelingUpState(dt);
                    break;
            }
        }

        /// <summary>
        /// Sets the progress target and queues a popup in hundreds of cycles, rounded: 340 cycles
        /// adds 3. When the counter holds the -1 sentinel, it is first raised to 0, so it shows 3
        /// rather than 2.
        /// </summary>
        public void UpdateClockCycles(int awardedClockCycles, float advancementPercentage)
        {
            _overclockerAdvancementDesiredPercentage = advancementPercentage;

            int awardedClockCyclesEvent = Mathf.RoundToInt(awardedClockCycles / 100f);
            if (_awardedClockCyclesEvent < 0)
            {
                _awardedClockCyclesEvent = 0;
            }
            _awardedClockCyclesEvent += awardedClockCyclesEvent;

            // The foreground delay is only started once per idle period; an already pending start
            // time is kept.
            if (_overclockerAnimationState == OverclockerAnimationState.Ready && _foregroundStartUpdatetime < 0)
            {
                _foregroundStartUpdatetime = _time + overclockForegroundDelaySeconds;
            }
        }

        /// <summary>
        /// Both followers use the faster highlight speed while leveling up, and the progress target
        /// drops to 0 for the new level.
        /// </summary>
        public void LevelUp(uint newLevelId)
        {
            _overclockerAdvancementDesiredPercentage = 0;
            _levelId = newLevelId.ToString();

            _overclockerForegroundValueFollower.SetMaxSpeed(_overclockerHighlightMaxSpeed);
            _overclockerHighlightValueFollower.SetMaxSpeed(_overclockerHighlightMaxSpeed);
            _overclockerAnimationState = OverclockerAnimationState.LevelingUp;
            _foregroundStartUpdatetime = _time + overclockForegroundDelaySeconds;
        }

        private void UpdateAwardedClockCyclesEvents()
        {
            // A new popup waits until the previous popup animation has finished, and it shows the
            // total accumulated in the meantime.
            if (_awardedClockCyclesEvent > 0 && !_overclockerAnimation.IsPlaying(awardedclockCyclesAnimationName))
            {
                awardedclockCyclesLabel.gameObject.SetActive(true);
                awardedclockCyclesLabel.text =
                    _awardedClockcyclesLabelInitialValue + _awardedClockCyclesEvent.ToString("N0", SpacingFormat);
                _overclockerAnimation.Play(awardedclockCyclesAnimationName);
                // Setting the sentinel makes the next UpdateClockCycles restart the count from 0.
                _awardedClockCyclesEvent = -1;
            }
        }

        private void UpdateOverclockerLevelingUpState(float dt)
        {
            bool updateHighlight =
                _overclockerHighlightValueFollower.Update(dt, overclockerBarHighlight.fillAmount, 1, out var highlightFilled);
            overclockerBarHighlight.fillAmount = highlightFilled;

            // The tolerance check advances the state even when the follower does not report
            // completion once the highlight is effectively full.
            if (updateHighlight || Mathf.Abs(overclockerBarHighlight.fillAmount - 1f) < 0.001)
            {
                Fabric.EventManager.Instance.PostEvent(levelUpSoundName, EventAction.PlaySound, null, gameObject);
                overclockLevelLabel.text = _levelId.ToString();

                _overclockerAnimation.Blend(levelUpAnimationName, 1f, 0f);
                _overclockerHighlightValueFollower.Reset();
                // After the level-up, the highlight drains at the slower foreground speed.
                _overclockerHighlightValueFollower.SetMaxSpeed(_overclockerForegroundMaxSpeed);
                _overclockerAnimationState = OverclockerAnimationState.LevelUpReset;
                _foregroundStartUpdatetime = _time + overclockForegroundDelaySeconds;
            }

            // Meanwhile, the foreground drains toward its empty position of minimum fill plus
            // offset.
            _overclockerForegroundValueFollower.Update(dt, overclockerBarForeground.fillAmount,
                _overclockerBarMinFillAmount + _overclockerforegroundOffset, out var foregriundFllled);
            overclockerBarForeground.fillAmount = foregriundFllled;
        }

        private void UpdateOverclockerLevelUpResetState(float dt)
        {
            _overclockerForegroundValueFollower.Update(dt, overclockerBarForeground.fillAmount,
                _overclockerBarMinFillAmount + _overclockerforegroundOffset, out var foregroundFilled);
            overclockerBarForeground.fillAmount = foregroundFilled;
            
            bool updateHighlight = _overclockerHighlightValueFollower.Update(dt, overclockerBarHighlight.fillAmount,
                _overclockerBarMinFillAmount, out var hightlightFilled);
            overclockerBarHighlight.fillAmount = hightlightFilled;

            // Returning to Ready also waits for the level-up animation, so the bar does not resume
            // during it.
            if (updateHighlight && !_overclockerAnimation.IsPlaying(levelUpAnimationName))
            {
                _overclockerForegroundValueFollower.Reset();
                _overclockerHighlightValueFollower.Reset();

                _overclockerForegroundValueFollower.SetMaxSpeed(_overclockerForegroundMaxSpeed);
                _overclockerHighlightValueFollower.SetMaxSpeed(_overclockerHighlightMaxSpeed);
                _overclockerAnimationState = OverclockerAnimationState.Ready;
            }
        }

        private void UpdateOverclockerReadyState(float dt)
        {
            // Maps the 0–1 advancement onto the visible range, e.g. 0.5 with a minimum fill of 0.2
            // gives 0.5 × 0.8 + 0.2 = 0.6.
            float advancementPercentage =
                _overclockerAdvancementDesiredPercentage * (1f - _overclockerBarMinFillAmount) +
                _overclockerBarMinFillAmount;

            _overclockerHighlightValueFollower.Update(dt, overclockerBarHighlight.fillAmount, advancementPercentage,
                out var hightlightFilled);
            overclockerBarHighlight.fillAmount = hightlightFilled;

            // The positive check skips the -1 sentinel, so the foreground holds still until a
            // delay has been scheduled.
            if (_time >= _foregroundStartUpdatetime && _foregroundStartUpdatetime > 0)
            {
                bool updateTime = _overclockerForegroundValueFollower.Update(dt, overclockerBarForeground.fillAmount,
                    advancementPercentage + _overclockerforegroundOffset,
                    out var foregriundFllled);
                overclockerBarForeground.fillAmount = foregriundFllled;

                // A true result clears the start time, so the foreground waits for the next
                // scheduled update.
                if (updateTime)
                {
                    _foregroundStartUpdatetime = -1f;
                }
            }
        }
        
        public void SwitchToNormalMode()
        {
            classicModeGui.SetActive(false);
            normalModeGui.SetActive(true);
        }
    }
}
