/*
 * Builds a horizontally scrolling row of robot buttons cloned from a hidden template, and turns
 * their presses into events. BuildSimulation makes one button per lobby robot, with the machine id
 * equal to the button index. BuildEditor first loads garage data, then the machine selection, and
 * builds one button per selectable slot only after both answers arrive. Buttons are kept by index
 * so editor slots can be relabeled later. The widest button offset bounds how far the mouse wheel
 * scrolls the carousel.
 */
using System;
using System.Collections.Generic;
using CustomClasses.Machine.Icons;
using CustomClasses.UI.Utils;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace CustomClasses.UI.RobotSwitching
{
	internal class RobotSelector : MonoBehaviour
	{
	    /// <summary>
	    /// Set by the first editor request; UpdateButtonInEditor reads names and classes from it by
	    /// garage slot index.
	    /// </summary>
	    private List<GarageSlotDependency> mothershipGarageData;

        internal delegate void OnButton(int machineId);
		/// <summary>
		/// Each event starts with an empty handler, so raising it with no subscribers does not
		/// throw.
		/// </summary>
		internal event Action OnRequestSwitch = delegate
		{
		};

		internal event OnButton OnSelectRobot = delegate(int a)
		{
		};

		internal event OnButton OnClearRobot = delegate(int a)
		{
		};

		internal event OnButton OnGoToRobot = delegate(int a)
		{
		};

		[SerializeField]
		internal RobotSelectorButton buttonTemplate;

		[SerializeField]
		internal GameObject carousel;

		[SerializeField]
		internal Text selectedRobotName;

		[SerializeField]
		internal int buttonOffset = 240;

		[SerializeField]
		internal float carouselScrollRate = 2f;

		[Inject(true)]
		internal IServiceRequestFactory serviceFactory { get; private set; }

	    [Inject(true)]
	    internal MachineIconsDatabase iconsDb { get; private set; }

	    private Dictionary<int, RobotSelectorButton> buttons = new Dictionary<int, RobotSelectorButton>();

		/// <summary>
		/// Largest x offset of any built button; Update lets the carousel scroll left by at most
		/// this much.
		/// </summary>
		private float _carouselMaxExtent;

		private void OnEnable()
		{
		}

		internal void BuildSimulation()
		{
			this.buttonTemplate.gameObject.SetActive(false);
            this.PopulateSimulationButtons();
			if (this.selectedRobotName != null)
			{
				this.selectedRobotName.text = "";
			}
		}

	    private void PopulateSimulationButtons()
        {
            for (int i = 0; i < LobbyClientUnity.me.robotCount; i++)
            {
                this.BuildButton(i, i, true);
            }
        }

		internal void BuildEditor()
		{
			this.buttonTemplate.gameObject.SetActive(false);

		    ILoadGarageDataRequest garageDataRequest = serviceFactory.Create<ILoadGarageDataRequest>();
		    garageDataRequest.SetAnswer(new ServiceAnswer<LoadGarageDataRequestResponse>(delegate(LoadGarageDataRequestResponse garageData)
		    {
		        this.mothershipGarageData = garageData.garageSlots;

                // The selection request is issued only inside the garage answer, so
                // mothershipGarageData is set before any editor button reads it.
                ILoadAltMachineSelectionRequest request = serviceFactory.Create<ILoadAltMachineSelectionRequest>();
		        request.SetAnswer(new ServiceAnswer<AltMachineSelectionData>(delegate (AltMachineSelectionData data)
		        {
		            this.PopulateEditorButtons(data);
		        }));
                request.Execute();
		    })
			 );
		    garageDataRequest.Execute();
		}

	    private void PopulateEditorButtons(AltMachineSelectionData data)
        {
            for (int i = 0; i < data.maxSelectableMachines; i++)
            {
                // Each selected slot id is a garage slot index, or -1 for an empty slot.
                // selectedSlotIds needs at least maxSelectableMachines entries.
                this.BuildButton(data.selectedSlotIds[i], i, false);
            }
        }

        internal void BuildButton(int machineId, int buttonIdx, bool isSimulation)
        {
            RobotSelectorButton robotSelectorButton = UnityEngine.Object.Instantiate(this.buttonTemplate, Vector3.zero, Quaternion.identity) as RobotSelectorButton;
            robotSelectorButton.transform.SetParent(this.buttonTemplate.transform.parent);
            robotSelectorButton.transform.localPosition = this.buttonTemplate.transform.localPosition
                + new Vector3(buttonOffset * buttonIdx, 0,  0);
            // The icon database is handed over before UpdateGraphics, which uses it to look up the
            // robot icon.
            robotSelectorButton.Initialize(iconsDb);

            // With an offset of 240, the button at index 3 sits 720 units right of the template,
            // so the carousel may scroll to x = -720.
            int buttonMaxExtent = buttonOffset * buttonIdx;
            if (buttonMaxExtent > _carouselMaxExtent)
                _carouselMaxExtent = buttonMaxExtent;

            string playerName = LobbyClientUnity.PlayerName;
            // Dictionary.Add throws on a repeated key, so building the same index twice without
            // clearing buttons fails here.
            buttons.Add(buttonIdx, robotSelectorButton);
            if (isSimulation)
            {
				robotSelectorButton.UpdateGraphics(LobbyClientUnity.GetPlayerRobotName(playerName, machineId), MachineSwitcherInfo.GetGarageBayNumber(machineId), machineId, this, LobbyClientUnity.GetRobotClass(playerName, machineId));
            }
            else
            {
                UpdateButtonInEditor(buttonIdx, machineId);
            }
            robotSelectorButton.gameObject.SetActive(true);
        }

		public void UpdateButtonInEditor(int buttonIndex, int garageSlotIndex)
		{
		    if (garageSlotIndex == -1)
		    {
		        // An empty slot shows placeholder text, bay 0 and an unknown class.
		        buttons[buttonIndex].UpdateGraphics("No Robot selected", 0, buttonIndex, this, RobotClass.unknown);
            }
		    else
		    {
		        string robotName = "UNKNOWN ROBOT NAME";
		        RobotClass robotClass = RobotClass.unknown;
		        // A missing garage list or an index past its end is logged, and the placeholder
		        // name and unknown class are kept.
		        try
		        {
		            robotName = mothershipGarageData[garageSlotIndex].name;
		            robotClass = mothershipGarageData[garageSlotIndex].roboClass;
                }
		        catch (Exception e)
		        {
		            Utility.Console.LogError(new Exception($"Failed get name of garage slot at idx {garageSlotIndex}", e));
		        }

                // Garage bays are shown 1-based: slot 2 becomes bay 3 and is displayed as '03'.
                buttons[buttonIndex].UpdateGraphics(robotName, garageSlotIndex + 1, buttonIndex, this, robotClass);
            }

		    // The clear and go-to buttons stay disabled for an empty slot.
		    if (buttons[buttonIndex].clearSelectionButton != null)
		        buttons[buttonIndex].clearSelectionButton.interactable = !(garageSlotIndex == -1);

            if (buttons[buttonIndex].goToRobotButton != null)
		        buttons[buttonIndex].goToRobotButton.interactable = !(garageSlotIndex == -1);
        }

		public void SwitchButtonPressed()
		{
			this.OnRequestSwitch();
		}

		internal void RobotButtonPressed(int machineId)
		{
			if (this.selectedRobotName != null)
			{
				this.selectedRobotName.text = NGUIText.StripSymbols(LobbyClientUnity.GetPlayerRobotName(LobbyClientUnity.PlayerName, machineId));
			}
			this.OnSelectRobot(machineId);
		}

		internal void ClearButtonPressed(int machineId)
		{
			this.OnClearRobot(machineId);
		}

		internal void GoToPressed(int machineId)
		{
			this.OnGoToRobot(machineId);
		}

		internal void SetUnderRepairStatus(int machineId, float time)
		{
            // Buttons are keyed by button index; in simulation that index equals the machine id.
            this.buttons[machineId].SetRepairTime(time);
		}

		private void Update()
		{
            float left = -_carouselMaxExtent;
		    float right = 0;

            var temp = carousel.transform.localPosition;
            // Wheel input moves the carousel every frame, clamped to [-_carouselMaxExtent, 0]. A
            // delta of 1 at rate 2 shifts it 2 units right until x reaches 0.
            temp.x = Mathf.Clamp(temp.x + Input.mouseScrollDelta.y * carouselScrollRate, left, right);
			this.carousel.transform.localPosition = temp;
        }
    }
}
