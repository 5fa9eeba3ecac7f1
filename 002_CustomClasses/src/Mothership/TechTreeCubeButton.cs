/*
 * Drives one hexagonal tech-tree button. It builds a child prefab for whichever of five display
 * states the layout assigns, and it runs a premium countdown. Each SetState method rebuilds the
 * child only when the state actually changes. The child copies the button's name, sprite, atlas,
 * cost, tier and level properties when it is activated, so those must be set before the first
 * state call. While a ready time is pending, Tick updates the countdown label each frame; once the
 * time passes, Tick bubbles the button up to TechTreeLayout so the node and its neighbours are
 * re-evaluated.
 */
using Framework.ES;
using Framework.Tick;
using CustomClasses.UI;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using System;
using UnityEngine;

namespace Mothership
{
    public sealed class TechTreeCubeButton : MonoBehaviour, ITickable
    {
        /// <summary>
        /// Prefab templates, one per state. ChangeState builds a fresh copy of one of these on each
        /// state change; the templates themselves are never parented or activated here.
        /// </summary>
        public GameObject unlockableState;

        public GameObject lockedState;

        public GameObject nonPremiumState;

        public GameObject purchasedState;

        public GameObject playerLevelLockedState;

        /// <summary>
        /// Background tint for zero-cost nodes. Highlight sprites use it lerped 25% toward blue.
        /// </summary>
        private readonly Color freeColor = new Color(0.05f, 0.909f, 0.866f);

        public Color highLightPremiumColour = new Color(0.03921f, 0.52157f, 0.93333f);

        /// <summary>
        /// Starts as Default, which no setter matches, so the first SetState call always builds a
        /// child.
        /// </summary>
        private TechTreeNodeState _state = TechTreeNodeState.Default;

        /// <summary>
        /// Realtime-since-startup second at which the node stops needing premium. Zero means no
        /// countdown is running and Tick does nothing.
        /// </summary>
        private double _timeWhenAvailable;

        /// <summary>
        /// Component on the current state child, or null before the first state change; it is
        /// replaced on every change.
        /// </summary>
        private TechTreeItemState _currentState;

        private enum TechTreeNodeState
        {
            Default,
            Locked,
            Unlockable,
            NonPremium,
            Purchased,
            PlayerLevelLocked
        }

        [Inject(true)]
        internal IGameObjectFactory gameObjectFactory { private get; set; }

        public CubeTypeID type { get; set; }

        public string cubeName { get; set; }

        public string cubeSpriteName { get; set; }

        /// <summary>
        /// True while the ready time is still ahead of Time.realtimeSinceStartup.
        /// </summary>
        public bool needsPremium { get { return _timeWhenAvailable > Time.realtimeSinceStartup; } }

        public string buttonLabelText { get; set; }

        public string techPointsTier { get; set; }

        public uint playerLevelRequired { get; set; }

        internal UIAtlas uiAtlas;

        /// <summary>
        /// Read only when entering the Unlockable state, so it must be set before
        /// SetStateUnlockable to have any effect.
        /// </summary>
        internal bool isFree { get; set; }

        /// <summary>
        /// Registration follows enable and disable, so a disabled button receives no Tick calls.
        /// </summary>
        private void OnEnable()
        {
            TickBehaviour.Instance.Add(this);
        }

        private void OnDisable()
        {
            TickBehaviour.Instance.Remove(this);
        }

        public void Tick(float deltaSec)
        {
            // Once remaining reaches zero, the time is cleared, so the countdown stops and the
            // signal is sent once per pending time.
            if (_timeWhenAvailable > 0)
            {
                double remaining = _timeWhenAvailable - Time.realtimeSinceStartup;
                UpdateCountdown(remaining);
                if (remaining <= 0)
                {
                    _timeWhenAvailable = 0;
                    // The bubble signal travels up the transform hierarchy to TechTreeLayout,
                    // whose Listen re-runs UpdateHexState on this node and its neighbours.
                    var bubble = new BubbleSignal<TechTreeLayout>(transform);
                    bubble.TargetedDispatch<TechTreeCubeButton>(this);
                }
            }
        }

        private void UpdateCountdown(double timerCounter)
        {
            // The cast binds before the division, so the time is truncated to whole seconds first.
            // For 3725 seconds: hours 1, minute 62, seconds 3725, min 62−60=2, sec 3725−3720=5,
            // giving "01:02:05".
            int hours = (int)timerCounter / 3600;
            int minute = (int)timerCounter / 60;
            int seconds = (int)timerCounter;
            int min = minute - (hours * 60);
            int sec = seconds - (minute * 60);

            // The write is skipped when there is no state child yet or its prefab has no countdown
            // label.
            if (_currentState != null && _currentState.premiumCountdown != null)
                _currentState.premiumCountdown.text = hours.ToString("d2") + ":" + min.ToString("d2") + ":" + sec.ToString("d2");
        }

        private void ChangeState(GameObject newStateTemplate)
        {
            // The previous state child is destroyed first, so its visuals do not stay under the
            // button next to the new one.
            if (_currentState != null)
            {
                UnityEngine.Object.Destroy(_currentState.gameObject);
            }

            GameObject go = gameObjectFactory.Build(newStateTemplate);
            // The template must carry a TechTreeItemState, or the lines that follow throw.
            _currentState = go.GetComponent<TechTreeItemState>();
            _currentState.transform.parent = transform;
            _currentState.transform.localScale = Vector3.one;
            _currentState.transform.localPosition = Vector3.zero;
            _currentState.transform.localRotation = Quaternion.identity;
            // The back-reference is set before SetActive(true) because TechTreeItemState.OnEnable
            // reads the button's properties through it.
            _currentState.techTreeItem = this;
            _currentState.gameObject.SetActive(true);
        }

        public void SetStateUnlockable()
        {
            if (_state != TechTreeNodeState.Unlockable)
            {
                ChangeState(unlockableState);
                // Makes this button's transform the listener of the unlockable prefab's
                // UIGenericButtonBroadcaster; no other state sets a listener here.
                _currentState.GetComponent<UIGenericButtonBroadcaster>().listener = transform;
                _state = TechTreeNodeState.Unlockable;
                // Free nodes recolour the new child's highlight and label background. Matching is
                // by name suffix and includes inactive children, and it sets both the buttons'
                // disabled colour and the sprites' colour.
                if (isFree)
                {
                    UIButton[] uiButtons = _currentState.GetComponentsInChildren<UIButton>(true);
                    foreach (UIButton uiButton in uiButtons)
                    {
                        if (uiButton.tweenTarget != null && uiButton.tweenTarget.name.EndsWith("Sprite_BG_Highlight"))
                        {
                                uiButton.disabledColor = Color.Lerp(freeColor, Color.blue, 0.25f);
                        }
                        if (uiButton.tweenTarget != null && uiButton.tweenTarget.name.EndsWith("Sprite_BG_label_bkground"))
                        {
                            uiButton.disabledColor = freeColor;
                        }
                    }

                    UISprite[] uiSprites = _currentState.GetComponentsInChildren<UISprite>(true);
                    foreach (UISprite uiSprite in uiSprites)
                    {
                        if (uiSprite.gameObject.name.EndsWith("Sprite_BG_Highlight"))
                        {
                            uiSprite.color = Color.Lerp(freeColor, Color.blue, 0.25f);
                        }
                        if (uiSprite.gameObject.name.EndsWith("Sprite_BG_label_bkground"))
                        {
                            uiSprite.color = freeColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like every setter, this is a no-op when already in the requested state, so repeated
        /// re-evaluation does not rebuild the child.
        /// </summary>
        public void SetStateLocked()
        {
            if (_state != TechTreeNodeState.Locked)
            {
                ChangeState(lockedState);
                _state = TechTreeNodeState.Locked;
            }
        }

        public void SetStateNonPremium()
        {
            if (_state != TechTreeNodeState.NonPremium)
            {
                ChangeState(nonPremiumState);
                _state = TechTreeNodeState.NonPremium;
            }
        }

        public void SetStatePurchased()
        {
            if (_state != TechTreeNodeState.Purchased)
            { 
                ChangeState(purchasedState);
                _state = TechTreeNodeState.Purchased;
            }
        }

        public void SetStatePlayerLevelLocked()
        {
            if (_state != TechTreeNodeState.PlayerLevelLocked)
            {
                ChangeState(playerLevelLockedState);
                _state = TechTreeNodeState.PlayerLevelLocked;
            }
        }

        /// <summary>
        /// Takes an absolute realtime-since-startup timestamp, not a duration. The label is
        /// refreshed at once, and Tick keeps counting while the value is positive. A positive
        /// timestamp already in the past ends the countdown on the next Tick.
        /// </summary>
        public void SetTimeAvailable(float time)
        {
            _timeWhenAvailable = time;
            UpdateCountdown(_timeWhenAvailable - Time.realtimeSinceStartup);
        }
    }
}
