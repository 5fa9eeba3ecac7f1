/*
 * Drives the HUD panel shown while the local player stands in a repair zone. RepairZoneManager's
 * state events toggle visibility through HUDEngine and register the panel for late ticks only
 * while it is inside a zone. Each late tick picks one of four states from the zone's cooldown, the
 * interruption flag and the last health ratio. SetState restyles the text, colours, spinners and
 * health bar only when that state changes. Health arrives through the ILocalPlayerHealthBarView
 * methods, but the panel registers with the presenter only when a health bar root is assigned.
 */
namespace CustomClasses.UI
{
    using CustomClasses.Simulation;
    using CustomClasses.Utils;
    using Framework.ES;
    using Framework.Tick;
    using global::Simulation;
    using Svelto.IoC;
    using UnityEngine;
    using UnityEngine.UI;

    internal class RepairZoneInsideHUD : HUDBehaviourBase, IInitialize, ILateTickable, ILocalPlayerHealthBarView
    {
        [Inject]
        private HUDEngine hudEngine { get; set; }

        [Inject]
        private RepairZoneManager repairZoneManager { get; set; }

        [Inject]
        private LocalPlayerHealthBarPresenter healthBarPresenter { get; set; }

        /// <summary>
        /// -1 matches no state constant, so the first SetState call always runs.
        /// </summary>
        private int _currentState = -1;
        private const int STATE_EXITED = 0;
        private const int STATE_REPAIRING = 1;
        private const int STATE_INTERRUPTED = 2;
        private const int STATE_COOLDOWN = 3;
        private const int STATE_HEALTH_FULL = 4;

        /// <summary>
        /// Set by UpdateHealth. It stays true until the first health report, so a player with no
        /// report yet shows as repaired.
        /// </summary>
        private bool _isPlayerFullHealth = true;

        public Text stateText;
        public Text cooldownText;

        public Color graphicsColorRepairing = Color.yellow;
        public Color graphicsColorFullyRepaired = Color.yellow;
        public Color graphicsColorInterrupted = Color.red;
        public Color graphicsColorCooldown = Color.gray;

        public Graphic[] colourableGraphics;

        // Healthbar:
        [HeaderAttribute("Healthbar")]
        public GameObject healthbarRoot = null;
        public Image healthSlider = null;
        public Text healthPercentage = null;

        private Text _stateTextShadow = null;
        private Text _cooldownTextShadow = null;
        private Rotator[] _rotators;

        private bool _isShown = false;
        /// <summary>
        /// Zone id from the last state event, used to query that zone's cooldown.
        /// </summary>
        private int _insideZoneId;

        public override bool ShouldBeVisible
        {
            get { return _isShown; }
        }

        public void OnDependenciesInjected()
        {
            repairZoneManager.OnRepairZoneStateChanged += RepairZoneStateChanged;
            _rotators = GetComponentsInChildren<Rotator>();

            if (healthbarRoot != null)
            {
                healthBarPresenter.Register(this);
            }

            // Shadow copies come from OutlineUtil. The code below keeps their text, colour and
            // visibility in step with the originals.
            _stateTextShadow = OutlineUtil.CreateOutlineText(stateText, new Vector3(1.5F, -1.5F), Color.black);
            _cooldownTextShadow = OutlineUtil.CreateOutlineText(cooldownText, new Vector3(1.5F, -1.5F), Color.black);

            // Starts hidden, off the late-tick list and in the exited state, as if the player had
            // just left a zone.
            RepairZoneStateChanged(InRepairZoneState.NotInZone, 0);
        }

        private void OnDestroy()
        {
            repairZoneManager.OnRepairZoneStateChanged -= RepairZoneStateChanged;
            healthBarPresenter.Unregister(this);
        }

        public void LateTick(float deltaSec)
        {
            if (!_isShown)
            {
                return;
            }

            // The checks run in priority order: cooldown beats interruption, which beats full
            // health. Example: an expiry of 105.3 at network time 100.0 leaves 5.3 seconds, so the
            // panel shows the cooldown state with 5.3 formatted. At 0.1 seconds or less, the
            // cooldown state ends.
            var expireTime = repairZoneManager.GetCooldownExpireTime(_insideZoneId);
            var cooldownRemaining = (float)(expireTime - NetworkTime.Time);
            if (cooldownRemaining > 0.1F)
            {
                SetState(STATE_COOLDOWN);
            }
            else if (repairZoneManager.PlayerInterrupted)
            {
                SetState(STATE_INTERRUPTED);
            }
            else if (_isPlayerFullHealth)
            {
                SetState(STATE_HEALTH_FULL);
            }
            else
            {
                SetState(STATE_REPAIRING);
            }

            // Only the cooldown state needs text updated every frame; the other states set their
            // text once in SetState.
            string outText;
            switch (_currentState)
            {
                case STATE_REPAIRING:
                    // unchanged
                    break;

                case STATE_COOLDOWN:
                    outText = GuiUtilities.FormatTime(cooldownRemaining);
                    cooldownText.text = outText;
                    if (_cooldownTextShadow != null)
                    {
                        _cooldownTextShadow.text = outText;
                    }
                    break;
            }
        }

        private void SetState(int state)
        {
            if (_currentState == state)
            {
                return;
            }

            _currentState = state;

            // Each branch sets the full look of its state: graphic colour, spinner animation,
            // label, health bar and cooldown text visibility.
            switch (state)
            {
                case STATE_REPAIRING:
                    SetGraphicsColor(graphicsColorRepairing, true);
                    SetAnimationState(true);
                    SetStateText("Repairing");
                    healthbarRoot.SetActive(true);
                    cooldownText.gameObject.SetActive(false);
                    break;

                case STATE_HEALTH_FULL:
                    SetGraphicsColor(graphicsColorFullyRepaired, false);
                    SetAnimationState(false);
                    SetStateText("Repaired");
                    healthbarRoot.SetActive(true);
                    cooldownText.gameObject.SetActive(false);
                    break;

                case STATE_INTERRUPTED:
                    SetGraphicsColor(graphicsColorInterrupted, true);
                    SetAnimationState(false);
                    SetStateText("<size=28>Interrupted by damage</size>");
                    healthbarRoot.SetActive(true);
                    cooldownText.gameObject.SetActive(false);
                    break;

                case STATE_COOLDOWN:
                    SetGraphicsColor(graphicsColorCooldown, true);
                    SetAnimationState(false);
                    SetStateText("Zone on Cooldown");
                    healthbarRoot.SetActive(false);
                    cooldownText.gameObject.SetActive(true);
                    break;

                // The exited branch leaves colours, label and spinners as they were, because
                // ShouldBeVisible is false at that point.
                case STATE_EXITED:
                default:
                    if (healthbarRoot != null)
                    {
                        healthbarRoot.SetActive(false);
                    }
                    cooldownText.gameObject.SetActive(false);
                    break;
            }

            // Keeps the cooldown shadow visible exactly when the cooldown text is visible.
            if (_cooldownTextShadow != null)
            {
                _cooldownTextShadow.gameObject.SetActive(cooldownText.gameObject.activeSelf);
            }
        }

        private void RepairZoneStateChanged(InRepairZoneState newState, int repairZoneId)
        {
            // Any state other than InZone hides the panel. HUDEngine is told to recheck this
            // panel, whose ShouldBeVisible returns this flag.
            _isShown = newState == InRepairZoneState.InZone;
            hudEngine.UpdateVisibility(this);

            _insideZoneId = repairZoneId;

            if (_isShown)
            {
                TickBehaviour.Instance.AddLate(this);
            }
            else
            {
                TickBehaviour.Instance.RemoveLate(this);
                SetState(STATE_EXITED);
            }
        }

        private void SetStateText(string text)
        {
            stateText.text = text;
            if (_stateTextShadow != null)
            {
                _stateTextShadow.text = text;
            }
        }

        /// <summary>
        /// Graphics take the colour as given. The label takes it with alpha forced to 1 when
        /// fullTextAlpha is set, and only the full-health state leaves that off.
        /// </summary>
        private void SetGraphicsColor(Color color, bool fullTextAlpha)
        {
            foreach (var graphic in colourableGraphics)
            {
                graphic.color = color;
            }

            if (fullTextAlpha)
            {
                color.a = 1.0F;
            }
            stateText.color = color;
            if (_stateTextShadow != null)
            {
                // Shadow alpha is the label's alpha squared times 0.8: alpha 1 gives 0.8, and
                // alpha 0.5 gives 0.2.
                _stateTextShadow.color = new Color(0.0F, 0.0F, 0.0F, color.a * color.a * 0.8F);
            }
        }

        private void SetAnimationState(bool enabled)
        {
            foreach (var rotator in _rotators)
            {
                rotator.enabled = enabled;
            }
        }

        public void InitializeHealth()
        {
            // Treats the player as at full health until a health update arrives.
            UpdateHealth(1.0f);
        }

        public void UpdateHealth(float healthRatio)
        {
            if (healthSlider != null)
            {
                healthSlider.fillAmount = healthRatio;
            }
            if (healthPercentage != null)
            {
                // P0 prints the ratio as a whole percentage in the current culture's format; for
                // example, 0.756 prints as about 76 percent.
                healthPercentage.text = healthRatio.ToString("P0");
            }

            // The next LateTick reads this flag to choose between repairing and repaired.
            _isPlayerFullHealth = healthRatio >= 1.0F;
        }
    }
}
