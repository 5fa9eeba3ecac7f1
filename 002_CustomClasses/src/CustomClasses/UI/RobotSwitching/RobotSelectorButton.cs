/*
 * One robot button in the selector carousel. It shows the name, a zero-padded garage bay, class
 * icons and an icon looked up by bay. While the robot is under repair it disables itself and shows
 * a countdown. Presses are forwarded to its RobotSelector with the stored button index. Initialize
 * and UpdateGraphics must run before any icon lookup or press, since they set the icon database
 * and the selector.
 */
using CustomClasses.Machine.Icons;
using CustomClasses.UI.Utils;
using SpriteConverter;
using Utility;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.UI.RobotSwitching
{
    internal class RobotSelectorButton : MonoBehaviour
    {
        /// <summary>
        /// Holds the network time at which repair ends. With 130 stored and a network time of 100,
        /// RepairTimeLeft is 30, and repair counts as over once it reaches zero.
        /// </summary>
        private class RepairData
        {
            internal float netTimeRepairedAt;

            internal bool UnderRepair
            {
                get { return RepairTimeLeft > 0; }
            }

            internal float RepairTimeLeft
            {
                get { return netTimeRepairedAt - global::Simulation.NetworkTime.FloatTime; }
            }
        }

        public Text robotNameText;
		public Text garageBayText;
		public GameObject underRepairPanel;
		public Text underRepairCounter;
		public Button selfButton;
		public RawImage robotIcon;

        [Header("Robot Class")]
        public Image weaponClassIcon;
        public Image airIcon;
        public Image groundIcon;

        [Header("Mothership only!")]
        public Button clearSelectionButton;
	    public Button goToRobotButton;

		private int _myIdx;

		private RepairData _repairData = new RepairData();

		private RobotSelector _selector;

	    private MachineIconsDatabase _iconsDb;

        internal void Initialize(MachineIconsDatabase iconsDb)
	    {
	        this._iconsDb = iconsDb;
	    }

        public void UpdateGraphics(string robotName, int garageBay, int buttonIdx, RobotSelector selector, RobotClass robotClass)
		{
			_myIdx = buttonIdx;
			_selector = selector;
			robotNameText.text = NGUIText.StripSymbols(robotName);

			SetGarageBay(garageBay);

		    // Without a weapon icon the method stops here, so neither the class icons nor the
		    // robot icon are updated.
		    if (weaponClassIcon == null)
		    {
		        return;
		    }

            RobotClassDisplayUtility.SetDisplay(robotClass, RobotClassUtility.GetWeaponCategory(robotClass), weaponClassIcon, groundIcon, airIcon);

		    Texture2D icon;
		    // Bays are 1-based, so bay 3 looks up icon 2. A missing or null icon disables the
		    // image.
		    if (robotIcon != null && _iconsDb.TryGetIcon((uint) (garageBay - 1), out icon))
		    {
                robotIcon.enabled = icon != null;
                robotIcon.texture = icon;
		    }
		    else if (robotIcon != null)
		    {
		        robotIcon.enabled = false;
		    }
		}

		private void SetGarageBay(int num)
		{
			// Single digits get a leading zero: 3 shows as '03' and 12 as '12'.
			if (num >= 0 && num < 10)
			{
				this.garageBayText.text = "0" + num;
			}
			else
			{
				this.garageBayText.text = num.ToString();
			}
		}

		internal void SetRepairTime(float time)
		{
			this._repairData.netTimeRepairedAt = time;
		}

		private void Update()
		{
		    // Without a button reference, the repair panel and counter are never updated.
		    if (selfButton == null)
		    {
		        return;
		    }

			this.underRepairPanel.SetActive(this._repairData.UnderRepair);
			if (this._repairData.UnderRepair)
			{
				this.underRepairCounter.text = "UNDER REPAIRS\n" + GuiUtilities.FormatTime(this._repairData.RepairTimeLeft);
			}
			// The button is disabled for exactly as long as repair time remains.
			this.selfButton.interactable = !this._repairData.UnderRepair;
		}

		public void OnSelectPressed()
		{
			this._selector.RobotButtonPressed(this._myIdx);
		}

		public void OnClearPressed()
		{
			this._selector.ClearButtonPressed(this._myIdx);
		}
        public void OnGoToPressed()
		{
			this._selector.GoToPressed(this._myIdx);
		}
	}
}
