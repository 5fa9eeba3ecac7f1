/*
 * Drives the Unity robot shop screen. In Start it hands itself to the injected
 * RobotShopController, records where the template item row sits, collects the feature buttons, and
 * then hides itself. DisplayItems clones the template row once per shop item, and each clone's
 * broadcaster is tagged with that item's index. Listen takes chain messages: a uint index selects
 * a robot through the controller, and button types drive the purchase flow. Every purchase request
 * passes through ShowRobotReplaceDialog, which first warns when the current garage slot holds
 * cubes.
 */
using System;
using System.Collections.Generic;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

public sealed class RobotShopView : MonoBehaviour, IChainListener {

	//General GUI 
	public UILabel robotDescriptionA;
	public UILabel robotDescriptionB;
	public UILabel robotGC;
	public UILabel starterPackLabel;

	//Buy Robot Dialog
	public UIPanel confirmDialog;
	public UIPanel notEnoughMoneyDialog;
	public UILabel robotCostLabel;
	public UIButton buyRobotButton;
	public UILabel buyRobotButtonLabel;
	public UILabel buyRobotCostLabel;
	
	//Item List
	public GameObject itemListGameObject;

	//Feature
	public Collider featureRosetteObj;
	public UILabel featureRosetteLabel;
	/// <summary>
	/// Filled in Start from all UIButtons under the rosette, inactive ones included, so that
	/// ResetButtons also reaches hidden buttons.
	/// </summary>
	UIButton[] _featureUIButtons;

	public bool IsActive {
		get { return gameObject.activeSelf; }
	}

	/// <summary>
	/// Captured once in Start, so every DisplayItems call lays out from the same origin rather than
	/// from a moved position.
	/// </summary>
	private Vector3 _itemOffsetStartPosition;
	[Inject(true)]
	internal RobotShopController robotShop {
		// Only the setter is visible outside, so only this view reads the controller.
		private get; set;
	}

	[Inject(true)]
	internal GaragePresenter garage {
		private get; set;
	}

	void Start()
	{
		// Registration happens before anything else, so the injected controller must already be
		// set when Start runs.
		robotShop.robotShopView = this;
		_itemOffsetStartPosition = itemListGameObject.transform.localPosition;

		_featureUIButtons = featureRosetteObj.GetComponentsInChildren<UIButton>(true);
		// Hiding comes last, after the template position and the buttons have been read.
		Hide();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Items are placed left to right. For three items the rows sit at start.x, start.x+144 and
	/// start.x+288, with titles "01", "02" and "03".
	/// </summary>
	internal void DisplayItems(List<RobotShopItem> items)
	{
		Vector3 itemOffsetPosition = _itemOffsetStartPosition;
		int max = items.Count;
		for (int i = 0; i < max; i++) {
			RobotShopItem Item = items [i];
			GameObject Obj = Instantiate (itemListGameObject) as GameObject;
			// Giving the clone the template's parent keeps it in the same local space, so the
			// offset position lines up.
			Obj.transform.parent = itemListGameObject.transform.parent;
			var robotShopItemView = Obj.GetComponent<RobotShopItemView> ();
			robotShopItemView.transform.localPosition = itemOffsetPosition;
			robotShopItemView.transform.localScale = Vector3.one;

			const string FORMAT = "D2";
			const float ITEM_OFFSET_DISTANCE = 144;
	        // The list index goes out again as a uint when this item is pressed, and Listen routes
	        // it to robotShop.OnRobotSelected.
	        robotShopItemView.buttonBroadcaster.sendValue = (uint)i;
			
			// "D2" pads to two digits, so tier 3 shows as "03".
			robotShopItemView.bigLabel.text = Item.tier.ToString (FORMAT);
			robotShopItemView.smallLabel.text = Item.tier.ToString (FORMAT);

			robotShopItemView.bigLabelTitle.text = (i + 1).ToString (FORMAT);
			robotShopItemView.smallLabelTitle.text = (i + 1).ToString (FORMAT);

			robotShopItemView.robotNameLabel.text = items [i].robotName;
			robotShopItemView.robotRatingLabel.text = string.Empty;

			robotShopItemView.bigx2Label.enabled = false;
			robotShopItemView.smallx2Label.enabled = false;

			robotShopItemView.smallThumbnail.spriteName = Item.spriteName;
			robotShopItemView.bigThumbnail.spriteName = Item.spriteName;

			//Offset for the next item.
			itemOffsetPosition.x += ITEM_OFFSET_DISTANCE;
		}
		// Clones were made while the template was active, so hiding the template afterwards leaves
		// only the clones visible.
		itemListGameObject.SetActive (false);
	}

	internal void OnRobotSelected(RobotShopItem item)
	{
        // Display price
        if (item.price == 0)
        {
            robotGC.text = "FREE";
            buyRobotCostLabel.text = "FREE";
            buyRobotButtonLabel.text = StringTableBase<StringTable>.Instance.GetBody(StringCode.ROBOTSHOP_BUYROBOT_BUTTON_GET_FREE);
        }
		else
        {
            robotGC.text = item.price.ToString();
            buyRobotCostLabel.text = item.price.ToString();
            buyRobotButtonLabel.text = StringTableBase<StringTable>.Instance.GetBody(StringCode.ROBOTSHOP_BUYROBOT_BUTTON_BUY);
        }

	    //STRIP
	    if (string.IsNullOrEmpty(item.stripDescription))
	    {
	        starterPackLabel.text = item.robotName;
	    }
	    else
	    {
	        // '&' in the item text marks a line break, so "A&B" is shown on two lines.
	        starterPackLabel.text = item.stripDescription.Replace('&', '\n');
	    }

	    //DESCRIPTIONS
		robotDescriptionA.text = item.descriptionA.Replace('&','\n');
		robotDescriptionB.text = item.descriptionB.Replace('&','\n');

		//FEATURE
		featureRosetteObj.gameObject.SetActive(!string.IsNullOrEmpty(item.featureMsg));
		featureRosetteObj.enabled = !string.IsNullOrEmpty(item.featureURL);
		featureRosetteLabel.text = item.featureMsg;

		// Clears any pressed or hover state carried over from the previously selected robot.
		ResetButtons();
	}

	private void ResetButtons()
	{
		for(int i = 0; i < _featureUIButtons.Length; i++) 
			_featureUIButtons[i].state = UIButtonColor.State.Normal;
	}

	#region Message
	/// <summary>
	/// Messages of any other type are ignored.
	/// </summary>
	public void Listen<T>(T message)
	{
        const int BUY_ROBOT_CONFIRM_BUTTON = 9;
        const int BUY_ROBOT_NO_MONEY_CANCEL_BUTTON = 10;

        if (message is uint)
		{
			uint value = (uint)(object)message;
			robotShop.OnRobotSelected(value);
		}
		else if(message is ButtonType)
        {
			// Converting the boxed enum to its integer lets the ButtonType cases and the int
			// constants share one switch.
			switch (Convert.ToInt32(message))
			{
				case (int)ButtonType.ShopBuy_BuyRobotButton:
                    // A free robot skips StartBuyRobotPurchase and goes straight to the
                    // replacement check.
                    if (robotShop.ViewedItemIsFree)
                        TryPurchaseRobot();
                    else
                        robotShop.StartBuyRobotPurchase();
					break;
				case BUY_ROBOT_CONFIRM_BUTTON:
					TryPurchaseRobot();
					break;
				case BUY_ROBOT_NO_MONEY_CANCEL_BUTTON:
					robotShop.CancelPurchase();
					robotShop.CloseNotEnoughMoney();
					break;
                case (int)ButtonType.DojoShop_FeatureURL:
					robotShop.GoToFeatureURL();
					break;
			}
		}
	}

	private void TryPurchaseRobot()
	{
		ShowRobotReplaceDialog(robotShop.SendPurchaseRequest);
	}
	#endregion //Message

	#region Dialog
	/// <summary>
	/// With zero cubes in the slot, the callback runs at once, and a null callback is skipped.
	/// Otherwise onPressBuy becomes the confirm action of a warning window, and Escape acts as
	/// Cancel.
	/// </summary>
	public void ShowRobotReplaceDialog(Action onPressBuy)
	{
		// No cubes in robot slot, no need to warn that robot cubes will be removed.
	if (garage.CurrentSlotCubeCount == 0)
	{
		if (null != onPressBuy)
			onPressBuy();
		return;
	}

	// Replacement Pop-up
	string title = StringTableBase<StringTable>.Instance.GetTitle(StringCode.ROBOTSHOP_BUYROBOT_REPLACEMENT_WARNING);
	string message = StringTableBase<StringTable>.Instance.GetBody(StringCode.ROBOTSHOP_BUYROBOT_REPLACEMENT_WARNING);
	var errorData = new GenericErrorData(title, message, "REPLACE ROBOT", "CANCEL", onPressBuy, null).SetEscapePressedBehaviour(GenericErrorData.KeybindBehaviour.ClickCancel);
	ErrorWindow.ShowErrorWindow(errorData);
}

	
	public void ShowConfirmationDialog(uint cost)
	{
		confirmDialog.gameObject.SetActive(true);
		robotCostLabel.text = cost.ToString();
	}

	public void CloseConfirmationDialog()
	{
		confirmDialog.gameObject.SetActive(false);
	}

	public void ShowNotEnoughMoneyDialog()
	{
		notEnoughMoneyDialog.gameObject.SetActive(true);
	}
	
	public void CloseNotEnoughMoneyDialog()
	{
		notEnoughMoneyDialog.gameObject.SetActive(false);
	}
	#endregion Dialog
}
