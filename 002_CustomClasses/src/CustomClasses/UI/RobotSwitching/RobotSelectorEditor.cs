/*
 * A garage HUD element that edits which garage bay fills each alternative-robot slot.
 * RobotSelector button events start a server chain: load the saved selection, change it, then
 * confirm it. A loading screen shows during the calls, and a non-zero answer code opens an error
 * dialog. In selectedSlotIds, the index is the selector slot and the value is a garage bay, with
 * -1 meaning empty. ShouldBeVisible hides this element while the loading screen or error dialog is
 * up, and each change calls hudEngine.UpdateElementsVisibility. Tick adds or removes an
 * input-blocking rule as menuObject shows or hides.
 */
using CustomClasses.UI;
using Console = Utility.Console;
using Fabric;
using Framework.Tick;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

namespace CustomClasses.UI.RobotSwitching
{
    /// <summary>
    /// Start registers the element with TickBehaviour and OnDestroy removes it.
    /// </summary>
    sealed class RobotSelectorEditor : HUDBehaviourBase, ITickable
    {
        /// <summary>
        /// This tag is stored in PersistentSettings the first time a robot is assigned to a slot.
        /// </summary>
        private const string PERSISTENT_SETTINGS_TAG = "AccessedMultibotsSlotSelection";

        /// <summary>
        /// Tick polls menuObject's activeInHierarchy to toggle the input-blocking rule.
        /// </summary>
        public GameObject menuObject;
        
        [Inject(true)]
        private GaragePresenter garagePresenter { get; set; }

        [Inject(true)]
        private IServiceRequestFactory serviceFactory { get; set; }

        [Inject(true)]
        private IGameObjectFactory gameObjectFactory { get; set; }

        [Inject(true)]
        private HUDEngine hudEngine { get; set; }

        private RobotSelector _selector;

        private GameObject loadingScreen;
        private GameObject errorDialog;

        /// <summary>
        /// True while the error dialog is open. The dialog's OK button clears it.
        /// </summary>
        private bool _errorShown = false;

        public override GuiScreens[] ScreenWhitelist
        {
            get
            {
                return new GuiScreens[] { GuiScreens.Garage };
            }
        }

        public override bool ShouldBeVisible
        {
            get
            {
                // Example: while the loading dialog is active, or an error is showing, this
                // returns false.
                return (loadingScreen == null || !loadingScreen.activeSelf) && !_errorShown;
            }
        }

        public override bool CanBeObstructed
        {
            get
            {
                return false;
            }
        }

        void Start()
        {
            _selector = GetComponent<RobotSelector>();
            _selector.OnSelectRobot += OnRobotSelected;
            _selector.OnClearRobot += OnClickClearRobotSelection;
            _selector.OnGoToRobot += OnClickGoToRobot;

            _selector.BuildEditor();

            TickBehaviour.Instance.Add(this);
        }

        void OnDestroy()
        {
            if (_selector != null)
            {
                _selector.OnSelectRobot -= OnRobotSelected;
                _selector.OnClearRobot -= OnClickClearRobotSelection;
                _selector.OnGoToRobot -= OnClickGoToRobot;
            }

            TickBehaviour.Instance.Remove(this);
        }

        /// <summary>
        /// Clearing sends -1 as the garage bay, which marks the slot as empty.
        /// </summary>
        private void OnClickClearRobotSelection(int selectedSlotId)
        {
            Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, 0.9f);
            ConfirmRobotSelection(-1, selectedSlotId);
        }

        private void OnRobotSelected(int selectedSlotId)
        {
            Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick);
            // The bay currently open in the garage is assigned to the chosen slot.
            ConfirmRobotSelection((int)garagePresenter.currentGarageSlot, selectedSlotId);

            if (!PersistentSettings.HasTag(PERSISTENT_SETTINGS_TAG))
            {
                PersistentSettings.AddTag(PERSISTENT_SETTINGS_TAG);
                PersistentSettings.Save();
            }
        }

        /// <summary>
        /// The loading screen is built on first use and reused after that. Both the load failure
        /// and the confirm failure hide it again.
        /// </summary>
        private void ConfirmRobotSelection(int selectedGarageBay, int selectedSlotId)
        {
            if (loadingScreen == null)
            {
                loadingScreen = gameObjectFactory.Build(Prefabs.GenericLoadingDialog);
                loadingScreen.name = "RobotSelectorEditorLoadingScreen";
            }
            loadingScreen.GetComponent<GenericLoadingScreen>().text = "Contacting the server";
            ShowLoadingScreen(true);

            ILoadAltMachineSelectionRequest request = serviceFactory.Create<ILoadAltMachineSelectionRequest >();
            request.SetAnswer(new ServiceAnswer<AltMachineSelectionData>((AltMachineSelectionData data) => 
            {
                loadingScreen.GetComponent<GenericLoadingScreen>().text = "Saving Robot Layout";
                // Example: slots [2,5,-1] with bay 5 chosen for slot 0 become [5,5,-1]; the loop
                // below then clears index 1, giving [5,-1,-1].
                data.selectedSlotIds[selectedSlotId] = selectedGarageBay;
                
                // There can only be one robot per slot, so if a machine was previously selected on a different slot id, remove it
                for (int i = 0; i < data.selectedSlotIds.Length; i++)
                {
                    // The slot just written is skipped so it keeps its new bay.
                    if (i == -1 || i == selectedSlotId) continue;
                    if (data.selectedSlotIds[i] == selectedGarageBay)
                    {
                        data.selectedSlotIds[i] = -1;
                    }
                }

                // The whole modified array is sent for confirmation.
                IConfirmAltMachineSelection req = serviceFactory.Create<IConfirmAltMachineSelection, int[]>(data.selectedSlotIds);
                req.SetAnswer(new ServiceAnswer<int>((int answerCode) =>
                {
                    // An answer code of 0 means success. The buttons are refreshed from the local
                    // array rather than reloaded from the server.
                    if (answerCode == 0)
                    {
                        UpdateButtonLayout(data);
                        Console.Log("alternative machine selection saved successfully");
                    }
                    else
                    {
                        // The error dialog is built by name on first failure and reused after
                        // that.
                        if (errorDialog == null)
                        {
                            errorDialog = gameObjectFactory.Build("ErrorDialog");
                        }
                        GenericErrorDialogue genericError = errorDialog.GetComponent<GenericErrorDialogue>();

                        GenericErrorData data2 = new GenericErrorData();
                        // The answer code doubles as a string-table code for the dialog's title
                        // and body.
                        data2.header = StringTableBase<StringTable>.Instance.GetTitle((StringCode)answerCode);
                        data2.body = StringTableBase<StringTable>.Instance.GetBody((StringCode)answerCode);
                        data2.okButtonText = "OK";
                        // Appends to any existing OK handler. Closing clears _errorShown and
                        // re-evaluates HUD visibility so this element comes back.
                        data2.onOkClicked = (System.Action)System.Delegate.Combine(data2.onOkClicked, new System.Action(() =>
                        {
                            genericError.Close();
                            _errorShown = false;
                            hudEngine.UpdateElementsVisibility();
                        }));

                        Console.LogError("alternative machine selection saving failed. ErrorCode: " + answerCode.ToString());
                        // This is set before ShowLoadingScreen(false) runs below, so that
                        // visibility update keeps this element hidden behind the dialog.
                        _errorShown = true;
                        genericError.Open(data2);
                    }

                    // Runs on success and failure alike. A failed request hides the loading screen
                    // through its error callback.
                    ShowLoadingScreen(false);
                }, confirmFailure => ShowLoadingScreen(false)));

                req.Execute();

            }, loadFailure => ShowLoadingScreen(false)));

            request.Execute();
        }
        
        private void OnClickGoToRobot(int machineId)
        {
            // Clicks are ignored while the garage is busy switching slots.
            if (garagePresenter.garageSlotEdit.Busy)
            {
                return;
            }

            if (loadingScreen == null)
            {
                loadingScreen = gameObjectFactory.Build(Prefabs.GenericLoadingDialog);
                loadingScreen.name = "RobotSelectorEditorLoadingScreen";
            }
            loadingScreen.GetComponent<GenericLoadingScreen>().text = "Contacting the server";
            ShowLoadingScreen(true);

            ILoadAltMachineSelectionRequest request = serviceFactory.Create<ILoadAltMachineSelectionRequest>();
            request.SetAnswer(new ServiceAnswer<AltMachineSelectionData>((AltMachineSelectionData data) =>
            {
                // machineId indexes the saved selection. Example: with [3,-1], machineId 0
                // switches to bay 3, and machineId 1 reads -1, logs a warning and stops.
                int garageSlotToSelect = data.selectedSlotIds[machineId];

                if (garageSlotToSelect < 0)
                {
                    Utility.Console.LogWarning(string.Format("[{0}] OnClickGoToRobot Tried to get invalid slot {1}", GetType(), garageSlotToSelect));
                    ShowLoadingScreen(false);
                    return;
                }

                garagePresenter.garageSlotEdit.SwitchSlot((uint) garageSlotToSelect);
                ShowLoadingScreen(false);
            }, loadFailure => ShowLoadingScreen(false)));

            request.Execute();
        }

        /// <summary>
        /// Pushes each slot's saved bay to the matching editor button.
        /// </summary>
        private void UpdateButtonLayout(AltMachineSelectionData data)
        {
            for (int i = 0; i != data.selectedSlotIds.Length; ++i)
            {
                _selector.UpdateButtonInEditor(i, data.selectedSlotIds[i]);
            }
        }

        /// <summary>
        /// loadingScreen must already exist; both callers build it first. Visibility is
        /// re-evaluated because ShouldBeVisible depends on the loading screen's state.
        /// </summary>
        private void ShowLoadingScreen(bool active)
        {
            loadingScreen.SetActive(active);
            hudEngine.UpdateElementsVisibility();
        }

        /// <summary>
        /// Stores the previous frame's state, so the blocking rule is added or removed only when
        /// the state changes.
        /// </summary>
        bool _lastActive = false;

        public void Tick(float deltaSec)
        {
            bool active = menuObject.activeInHierarchy;

            if (_lastActive != active)
            {
                _lastActive = active;

                if (active)
                {
                    // The rule is registered under the key that the else branch removes.
                    NguiInputBlocker.AddRule(NguiInputBlocker.RuleType.HeightGreaterThan, 0.3f, "robot_switcher_editor");
                    if (ModerationData.IsDev) Utility.Console.Log("add robot_switcher_editor rule");
                }
                else
                {
                    NguiInputBlocker.RemoveRule("robot_switcher_editor");
                    if (ModerationData.IsDev) Utility.Console.Log("remove robot_switcher_editor rule");
                }
            }
        }
    }
}
