/*
 * Updates the paint/build mode HUD labels whenever PaintMode reports a mode change. A compact-GUI
 * setting blanks and hides all three labels. The first change after injection is applied after a
 * 0.05 second delay and only sets text. Each later change applies at once and plays a
 * mode-specific sound. The very first such toggle also saves a persistent tag and asks the
 * flashing help widgets on the labels to re-evaluate. Key names in the hints come from the
 * injected binding reader, so both injected properties must be set before any change arrives.
 */
using CustomClasses.InputSystem;
using CustomClasses.Mothership;
using Svelto.IoC;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace CustomClasses.UI.Mothership
{
    class PaintModeIndicatorDisplay : HUDBehaviourBase, IInitialize
    {
        [SerializeField] private Text _modeLabel;
        [SerializeField] private Text _explanationLabel;
        [SerializeField] private Text _inputHintLabel;

        [Inject(true)]
        InputBindingReader bindingReader { get; set; }

        [Inject(true)]
        PaintMode paintMode { get; set; }

        /// <summary>
        /// Cleared inside UpdateText rather than in OnPaintModeChanged, so a second change that
        /// arrives before the delayed first update runs is delayed as well.
        /// </summary>
        private bool _isFirstActivation = true;

        public void OnDependenciesInjected()
        {
            paintMode.OnModeChanged += OnPaintModeChanged;
        }

        private void OnPaintModeChanged(bool isActive)
        {
            if (_isFirstActivation)
            {
                TaskRunner.Instance.RunWithDelay(() => UpdateText(isActive), 0.05f);
                return;
            }

            UpdateText(isActive);
        }

        private void UpdateText(bool isPaintMode)
        {
            // Every label is optional and is null-checked before use, in both branches.
            if (Config.Current.Mothership.CompactPaintModeGUI)
            {

                if (_modeLabel != null)
                {
                    _modeLabel.text = "";
                    _modeLabel.gameObject.SetActive(false);
                }

                if (_explanationLabel != null)
                {
                    _explanationLabel.text = "";
                    _explanationLabel.gameObject.SetActive(false);
                }

                if (_inputHintLabel != null)
                {
                    _inputHintLabel.text = "";
                    _inputHintLabel.gameObject.SetActive(false);
                }
                
            }
            else
            {
                if (_modeLabel != null)
                {
                    if (isPaintMode)
                    {
                        _modeLabel.text = "<color=#00a2ff>PAINT MODE</color>";
                    }
                    else
                    {
                        _modeLabel.text = "<color=#e3e3e3>BUILD MODE</color>";
                    }
                }

                if (_explanationLabel != null)
                {
                    if (isPaintMode)
                    {
                        // The bucket-fill key name is read from the binding reader each time this
                        // text is built.
                        _explanationLabel.text = "Click on cubes to replace them. Only supports <color=#00a2ff>Chassis</color> cubes. " +
                                                 $"Hold <color=#00a2ff>{bindingReader.Get(InputActions.PAINT_BUCKET)}</color> to bucket fill.";
                    }
                    else
                    {
                        _explanationLabel.text = "Regular cube placement and removal.";
                    }
                }

                if (_inputHintLabel != null)
                {
                    _inputHintLabel.text = $"Press <color=#ffc300>{bindingReader.Get(InputActions.TOGGLE_PAINT_MODE)}" +
                                           "</color> to switch between <i>paint/build</i> modes";
                }
            }

            // The first update only sets text; the sound and the tag check below begin with the
            // second mode change.
            if (_isFirstActivation)
            {
                _isFirstActivation = false;
                return;
            }

            // Entering paint mode posts the add-to-basket UI sound, and leaving it posts the
            // remove-from-basket one.
            if (isPaintMode)
            {
                Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIAddToBasket, 1.2f);
            }
            else
            {
                Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIRemoveFromBasket, 1.2f);
            }

            //"Encourage" people to press the correct hotkey to toggle paint mode
            if (!PersistentSettings.HasTag("UsedPaintToggleKey"))
            {
                // The tag is saved at once, so this block runs once per stored settings rather
                // than once per session.
                PersistentSettings.AddTag("UsedPaintToggleKey");
                PersistentSettings.Save();

                if (_explanationLabel != null)
                {
                    // The widgets are asked to recheck now because the stored tags have just
                    // changed.
                    var helpDisplay = _explanationLabel.GetComponent<FlashWidgetOnPPrefs>();
                    if (helpDisplay != null)
                    {
                        helpDisplay.RecheckConditions();
                    }
                }
                if (_inputHintLabel != null)
                {
                    var helpDisplay = _inputHintLabel.GetComponent<FlashWidgetOnPPrefs>();
                    if (helpDisplay != null)
                    {
                        helpDisplay.RecheckConditions();
                    }
                }
            }
        }
    }
}
