/*
 * Builds and runs a scrolling bay picker. PopulateSlots clones a hidden template once per owned
 * bay and lays the clones out left to right at a fixed step. It then appends a buy-new-bay button
 * and sizes the slider panel to the total width. Injection links the view to the presenter, which
 * stores it as garageView and raises OnGarageSlotChange. Listen routes dialog buttons to
 * garagePurchase and bay clicks to garageSlotEdit. The current bay's toggle highlight is deferred
 * to LateUpdate through _markCurrentSlot and _currentObject. Robot icons are filled in later as
 * each slot's MachineIconViewActivator calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using CustomClasses.Machine.Icons;
using CustomClasses.Machine.Icons.Mothership;
using CustomClasses.Mothership;
using CustomClasses.UI;

namespace Mothership
{
    public sealed class GarageView : MonoBehaviour, IChainListener, IInitialize
    {
        /// <summary>
        /// Prefix put before the tier string on every bay thumbnail, giving text such as "Tier "
        /// followed by RobotTier.GetRobotTierString.
        /// </summary>
        public string thumbnailTierText = "Tier ";
        /// <summary>
        /// Holds the bay clones in layout order, followed by the buy button, so index i is bay i;
        /// SetCurrentGarageData relies on this. ClearSlots empties it on every repopulate.
        /// </summary>
        List<GameObject> slotObjects = new List<GameObject>();
        /// <summary>
        /// Each laid-out item moves x on by this step. With three bays the buy button sits at start
        /// x + 432 and the panel width becomes start x + 576.
        /// </summary>
        uint garageSlotPixelOffset = 144; // The width of the Garage Slot Button
        /// <summary>
        /// Two-digit zero padding, so bay index 0 is shown as "01".
        /// </summary>
        string bayNumberFormat = "D2";
        /// <summary>
        /// Taken from the template in Start; the first clone is placed here.
        /// </summary>
        Vector3 slotOffsetStartPosition = Vector3.zero;
        GarageViewSelectionHandler _selectionHandler = new GarageViewSelectionHandler();

        /// <summary>
        /// The view registers itself on this presenter and receives its slot-change events.
        /// </summary>
        [Inject(optional = true)]
        internal GaragePresenter garage { private get; set; }

        [Inject(optional = true)]
        internal IRobotTier robotTierData { private get; set; }

        /// <summary>
        /// Supplies bay thumbnails by slot index in IconActivatorCallback.
        /// </summary>
        [Inject(optional = true)]
        internal MachineIconsDatabase iconDb { private get; set; }

        /// <summary>
        /// Not injected; these must be assigned from outside before Listen or OnRobotNameChange
        /// call into them.
        /// </summary>
        internal GarageSlotPurchase garagePurchase { private get; set; }
        internal GarageSlotEdit garageSlotEdit { private get; set; }

        public GameObject garageSlotObject;
        public GameObject buyNewGarageSlotObject;
        public GameObject garageSlotRoot;
        public UIPanel confirmDialog;
        public UIPanel notEnoughMoneyDialog;
        public UILabel garageSlotCostLabel;
        public UILabel currentGarageNameLabel;
        public UILabel currentRobotRatingLabel;
        public UILabel currentNumberCubesLabel;
        public UILabel bayNumberLabel;
        public UIInput robotNameInput;
        /// <summary>
        /// Its value is saved and restored across PopulateSlots so a rebuild keeps the scroll
        /// position; _sliderPanel.panelSize.x is set to the laid-out width.
        /// </summary>
        public UISlider _slider;
        public UISliderPanelMover _sliderPanel;

        /// <summary>
        /// Number of bays from the last PopulateSlots; bounds ForceUpdateCurrentSlot.
        /// </summary>
        uint _numSlots;
        /// <summary>
        /// The price setters do nothing while these are null.
        /// </summary>
        NewGarageButton _newGarageButtonGC;
        NewGarageButton _newGarageButtonRP;
        UIToggleLabelGroup _labelGroup;
        /// <summary>
        /// Toggle target of the current bay; LateUpdate applies it to _labelGroup once, when
        /// _markCurrentSlot is set.
        /// </summary>
        GameObject _currentObject = null;
        bool _markCurrentSlot = false;
        bool _isActive = false;
        UISliderMouseWheelScroller _mouseScroller;

        /// <summary>
        /// Runs after injection. It links the view and the presenter and forwards focus events from
        /// the name input to the presenter. It subscribes to slot changes and adds a
        /// GenericHUDObstructor to each dialog that is assigned.
        /// </summary>
        public void OnDependenciesInjected()
        {
            garage.garageView = this;

            UIEventListener eventListener = robotNameInput.GetComponent<UIEventListener>();
            eventListener.onSelect = garage.OnSelectRobotNameInputBox;

            garage.OnGarageSlotChange += OnSlotChanged;

            if (confirmDialog != null)
            {
                confirmDialog.gameObject.AddComponent<GenericHUDObstructor>();
            }
            if (notEnoughMoneyDialog != null)
            {
                notEnoughMoneyDialog.gameObject.AddComponent<GenericHUDObstructor>();
            }

            // Resets the static LastActivationFrame shared by every MachineIconViewActivator
            // before this view creates any.
            MachineIconViewActivator.LastActivationFrame = -1;
        }

        private void OnDestroy()
        {
            // Clears the presenter's reference so it does not keep pointing at a destroyed view.
            garage.garageView = null;
        }

        void Start()
        {
            // The template is hidden so only clones show; Hide then keeps the whole view inactive
            // until Show.
            garageSlotObject.SetActive(false);
            Hide();
            // The template's position becomes the origin of the first bay.
            slotOffsetStartPosition = garageSlotObject.transform.localPosition;
            _labelGroup = GetComponent<UIToggleLabelGroup>() as UIToggleLabelGroup;

            UISliderResetter sliderResetter = _slider.GetComponent<UISliderResetter>();
            // Stops the resetter from resetting the slider when the view is enabled again, which
            // would undo the saved scroll position.
            sliderResetter.resetOnEnable = false;

            // Cached so PopulateSlots can adjust scrollSpeed for long bay lists.
            _mouseScroller = _slider.GetComponent<UISliderMouseWheelScroller>();
        }

        // Signal chain to handle dialog messages (confirm, cancel, etc)
        public void Listen<T>(T message)
        {
            // A boxed enum can't be switched on directly through T, so Convert.ToInt32 turns it
            // into its int value for the case labels; unlisted button types are ignored.
            if (message is ButtonType)
            {
                switch (Convert.ToInt32(message))
                {
                // confirmation dialog with GC
                case (int)ButtonType.CONFIRM_PURCHASE_GARAGE_SLOT_DIALOG:
                    // The argument selects Robo Points: false here for Galaxy Cash, true for
                    // CONFIRM_USE_ROBOPOINTS.
                    garagePurchase.StartGarageSlotPurchase(false);
                    break;

                case (int)ButtonType.CONFIRM_USE_ROBOPOINTS:
                    garagePurchase.StartGarageSlotPurchase(true);
                    break;
                // backend
                case (int)ButtonType.PURCHASE_GARAGE_SLOT_DIALOG:
                    garagePurchase.SendPurchaseRequest();
                    break;

                // One close button serves both dialogs, so it cancels the purchase and also closes
                // the not-enough-money dialog.
                case (int)ButtonType.CLOSE_PURCHASE_GARAGE_SLOT_DIALOG:
                    garagePurchase.CancelPurchase();
                    garagePurchase.CloseNotEnoughMoney();
                    break;
                case (int)ButtonType.SELECT_GARAGE_SLOT:
                    garage.SelectCurrentGarageSlotAndHideGarage();
                    break;
                }
            }
            else if (message is uint)
            {
                // The uint is the bay index set as buttonBroadcaster.sendValue in PopulateSlots;
                // the cast goes through object because a generic T can't be cast straight to uint.
                uint slotId = (uint)(object)message;
                garageSlotEdit.SwitchSlot(slotId);
            }
        }

        public void ShowSlots()
        {
            // Reactivates every item, including the buy button.
            for (int i = 0; i < slotObjects.Count; i++)
            {
                slotObjects[i].SetActive(true);
            }
        }

        public void Show()
        {
            _isActive = true;
            gameObject.SetActive(true);
            // Both dialogs are closed on each Show, so reopening the view never starts with a
            // dialog left open.
            confirmDialog.gameObject.SetActive(false);
            notEnoughMoneyDialog.gameObject.SetActive(false);

            ShowSlots();
        }

        public void Hide()
        {
            _isActive = false;
            gameObject.SetActive(false);
        }

        public bool IsActive()
        {
            return _isActive;
        }

        // Make slots to fill table with and buy new garage slot widget
        public void PopulateSlots(List<GarageSlotDependency> slots, uint currentGarageSlotId, uint slotPriceGC, uint slotPriceRP, uint slotsLeftToBuyForRP)
        {
            // Any exception is logged and swallowed, which can leave the view half-built.
            try
            {
                // Unity's overloaded == makes a destroyed component compare equal to null, so a
                // late call after destruction returns here.
                if (this == null || gameObject == null)
                {
                    return;
                }

                _selectionHandler.Clear();

                // The larger the number of slots, the laggier the slide
                // Try to counter this effect to keep things feeling the same
                if (slots.Count > 10)
                {
                    // Example: 30 bays gives 1 - 20/50*0.25 = 0.9, and 190 bays gives 1 -
                    // 180/50*0.25 = 0.1, the clamp floor. With 10 or fewer bays the speed is left
                    // as it was.
                    _mouseScroller.scrollSpeed = Mathf.Clamp((1.0f - (slots.Count - 10) / 50.0f * 0.25f), 0.1f, 1.0f);
                }

                // Destroys the previous clones so repopulating doesn't stack duplicates.
                ClearSlots();
            
                _numSlots = (uint)slots.Count;
                float sliderValue = _slider.value;
                Vector3 position = slotOffsetStartPosition;
                // A fresh array with one entry per bay, filled in the loop from each bay's toggle
                // button.
                _labelGroup.buttonGOs = new UIButton[_numSlots];
                _currentObject = null;
                bool slotDarkerGreyBackgroundFound = false;

                for (uint i = 0; i < _numSlots; i++)
                {
                    // Reset for every bay so each clone gets its own highlight re-pointing.
                    slotDarkerGreyBackgroundFound = false;

                    int index = (int)i;
                    GameObject slot = GameObject.Instantiate(garageSlotObject) as GameObject;
                    slot.transform.SetParent(garageSlotObject.transform.parent);
                    GarageSlot garageSlot = slot.GetComponent<GarageSlot>();
                    slot.transform.localPosition = position;
                    slot.transform.localScale = Vector3.one;
                    slotObjects.Add(slot);

                    // This index comes back through Listen as a uint message when the bay is
                    // clicked.
                    garageSlot.buttonBroadcaster.sendValue = i;
                    garageSlot.bigLabel.text = (i+1).ToString(bayNumberFormat);
                    garageSlot.smallLabel.text = (i+1).ToString(bayNumberFormat);
                    garageSlot.bigLabelTitle.text = (i+1).ToString(bayNumberFormat);
                    garageSlot.smallLabelTitle.text = (i+1).ToString(bayNumberFormat);
                    garageSlot.robotNameLabel.text = slots[index].name;
                    garageSlot.robotRatingLabel.text = thumbnailTierText + RobotTier.GetRobotTierString(slots[index].robotTier);
                    
                    // The x2 labels are shown only on bays flagged canBeRewarded.
                    garageSlot.bigx2Label.enabled = slots[index].canBeRewarded;
                    garageSlot.smallx2Label.enabled = slots[index].canBeRewarded;

                    position.x += garageSlotPixelOffset;

                    MachineIconViewActivator iconActivator = slot.AddComponent<MachineIconViewActivator>();
                    // The activator later calls IconActivatorCallback with this index and slot
                    // object.
                    iconActivator.Initialize(i, slot, iconDb, IconActivatorCallback);

                    // Includes inactive children. The first button per bay that targets "small
                    // Sprite_hihglight2" is re-pointed at the "small Sprite_highlight" sprite.
                    // Every such button is registered with the selection handler in white, and bay
                    // labels in black.
                    foreach (UIButton buttonSlot in slot.GetComponentsInChildren<UIButton>(true))
                    {
                        if(buttonSlot.tweenTarget != null && buttonSlot.tweenTarget.name.StartsWith("small Sprite_hihglight2"))
                        {
                            if(!slotDarkerGreyBackgroundFound)
                            {
                                foreach(UISprite sprite in buttonSlot.GetComponentsInChildren<UISprite>(true))
                                {
                                    if(sprite.gameObject.name.Equals("small Sprite_highlight"))
                                    {
                                        buttonSlot.ManualInit(sprite.gameObject, sprite);
                                        slotDarkerGreyBackgroundFound = true;
                                        break;
                                    }
                                }
                            }

                            _selectionHandler.Add(i, buttonSlot, buttonSlot.tweenTarget.GetComponent<UISprite>(), Color.white);
                        }

                        if(buttonSlot.tweenTarget != null && buttonSlot.tweenTarget.name.StartsWith("small Label_bay"))
                        {
                            _selectionHandler.Add(i, buttonSlot, buttonSlot.tweenTarget.GetComponent<UILabel>(), Color.black);
                        }
                        else if (buttonSlot.tweenTarget != null && buttonSlot.tweenTarget.name.StartsWith("small Label_BayNumber"))
                        {
                            _selectionHandler.Add(i, buttonSlot, buttonSlot.tweenTarget.GetComponent<UILabel>(), Color.black);
                        }
                    }

                    // The button whose tween target is the toggle object becomes this bay's entry
                    // in the label group.
                    UIToggleButtonBroadcaster toggleButton = GameUtility.GetComponentInAllChildren<UIToggleButtonBroadcaster>(slot);
                    if (toggleButton != null)
                    {
                        UIButton[] arr = GameUtility.GetComponentsInAllChildren<UIButton>(toggleButton.gameObject);
                        foreach (UIButton b in arr)
                        {
                            if (toggleButton.toggleObject == b.tweenTarget.gameObject)
                            {
                                _labelGroup.buttonGOs[i] = b;

                                // Only the current bay's target is kept in _currentObject; for
                                // other bays the search just stops.
                                if (currentGarageSlotId != i)
                                {
                                    break;
                                }
                                _currentObject = b.tweenTarget.gameObject;
                                break;
                            }
                        }
                    }

                    if (currentGarageSlotId == i)
                    {
                        _selectionHandler.SetSelectedSlot(i);
                    }
                }

                // Asks LateUpdate to select the current bay in the toggle group once this frame's
                // updates have run.
                _markCurrentSlot = true;

                // The buy button goes after the last bay, and position moves past it.
                CreateGarageBuySlotGC(slotPriceGC, ref position);

                // Example: with a start x of 0 and 4 bays, x is 4*144 + 144 = 720 after the buy
                // button.
                _sliderPanel.panelSize.x = position.x;
                _slider.value = sliderValue;

                // An out-of-range current id falls back to bay 0 with a logged exception. If slots
                // is empty, slots[0] throws and the catch below logs it.
                if (currentGarageSlotId >= _numSlots)
                {
                    currentGarageSlotId = 0;
                    Debug.LogException(new Exception("User's current garage slot is higher than the number of owned slots"));
                }

                int slotIndex = (int)currentGarageSlotId;
                SetCurrentGarageData(currentGarageSlotId, slots[slotIndex]);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Button all the way to the right that allows you to buy a new garage
        void CreateGarageBuySlotGC(uint garageSlotPrice, ref Vector3 buttonPosition)
        {
            // The clone shares the template's parent, and its price labels are filled in right
            // away.
            GameObject buyNewGarageObjCopy = GameObject.Instantiate(buyNewGarageSlotObject) as GameObject;
            buyNewGarageObjCopy.transform.parent = buyNewGarageSlotObject.transform.parent;
            _newGarageButtonGC = buyNewGarageObjCopy.GetComponent<NewGarageButton>();
            SetNewGarageSlotPriceGC(garageSlotPrice);

            buyNewGarageObjCopy.transform.localPosition = buttonPosition;
            buyNewGarageObjCopy.transform.localScale = Vector3.one;
            slotObjects.Add(buyNewGarageObjCopy);
            buttonPosition.x += garageSlotPixelOffset;
        }

        void CreateGarageBuySlotRP(uint garageSlotPrice, uint garagesLeftToBuy, ref Vector3 buttonPosition)
        {
            GameObject buyNewGarageObjCopy = GameObject.Instantiate(buyNewGarageSlotObject) as GameObject;
            buyNewGarageObjCopy.transform.parent = buyNewGarageSlotObject.transform.parent;
            _newGarageButtonRP = buyNewGarageObjCopy.GetComponent<NewGarageButton>();
            // Robo Points variant: marks the button and also shows how many bays are left to buy.
            _newGarageButtonRP.MarkAsRobopointButton();
            SetNewGarageSlotPriceRP(garageSlotPrice, garagesLeftToBuy);

            buyNewGarageObjCopy.transform.localPosition = buttonPosition;
            buyNewGarageObjCopy.transform.localScale = Vector3.one;
            slotObjects.Add(buyNewGarageObjCopy);
            buttonPosition.x += garageSlotPixelOffset;
        }

        // Machine icon database function that gets called when machine icons in garage view are ready
        void IconActivatorCallback(uint slotIdx, GameObject activatedButtonGobj)
        {
            Texture2D localTexture;
            // The icon is applied only if the database holds a texture for this index; otherwise
            // the bay keeps its default sprites.
            if (iconDb.TryGetIcon(slotIdx, out localTexture))
            {
                SetupMachineIconView(activatedButtonGobj, localTexture);
            }
        }

        // Set texture for robot blueprint preview image
        void SetupMachineIconView(GameObject buttonGobj, Texture2D localTexture)
        {
            foreach (UIButton b in buttonGobj.GetComponentsInChildren<UIButton>(true))
            {
                // Big background: a new child copies the target's transform and gets a UITexture
                // in place of the removed sprite, and the button is re-pointed at it.
                if (b.tweenTarget != null && b.tweenTarget.name.StartsWith("big Sprite_Greybackground"))
                {
                    GameObject icon = new GameObject("Robot Icon Big");
                    icon.transform.SetParent(b.transform);
                    icon.layer = b.tweenTarget.layer;
                    icon.transform.position = b.tweenTarget.transform.position;
                    icon.transform.rotation = b.tweenTarget.transform.rotation;
                    icon.transform.localScale = b.tweenTarget.transform.localScale;
                    UISprite oldIcon = b.tweenTarget.GetComponent<UISprite>();
                    // Unity's Destroy is deferred to the end of the frame, so oldIcon's width,
                    // height and depth can still be read below.
                    Destroy(oldIcon);

                    UITexture image = icon.AddComponent<UITexture>();
                    image.mainTexture = localTexture;
                    // Starts fully transparent; the button's hover and pressed colors tint it on
                    // interaction.
                    image.color = new Color(0, 0, 0, 0);
                    b.ManualInit(icon, image);

                    b.disabledColor = new Color(0, 0, 0, 0);
                    
                    b.pressed = new Color(0.67f, 0.67f, 0.603f, 1f);
                    b.hover = new Color(1, 1, 1, 1);

                    image.width = oldIcon.width;
                    image.height = oldIcon.height;
                    image.depth = oldIcon.depth;
                }
                else if (b.tweenTarget != null && b.tweenTarget.name.StartsWith("small Sprite_GreyBackground"))
                {
                    UISprite oldIcon = b.tweenTarget.GetComponent<UISprite>();
                    Destroy(oldIcon);

                    UITexture image = b.tweenTarget.AddComponent<UITexture>();
                    image.mainTexture = localTexture;
                    image.color = new Color(.9f, .9f, .9f, 1f);
                    b.ManualInit(b.tweenTarget, image);

                    // Turn all colors to transparent.
                    b.disabledColor = new Color(0, 0, 0, 0);
                    b.pressed = b.disabledColor;
                    b.hover = b.disabledColor;

                    image.width = oldIcon.width;
                    image.height = oldIcon.height;
                    image.depth = oldIcon.depth;
                }
                else if (b.tweenTarget != null && b.tweenTarget.name.EndsWith("Label_BayTitle"))
                {
                    // Bay title labels are hidden once an icon is shown.
                    b.tweenTarget.SetActive(false);
                }
            }
        }

        void LateUpdate()
        {
            // The mark is consumed only when there is a current object; otherwise it stays set and
            // is retried on later frames.
            if (_markCurrentSlot && _currentObject != null)
            {
                _markCurrentSlot = false;
                _labelGroup.SelectedButton(_currentObject);
                TaskRunner.Instance.Run(UpdateSlider());
            }
        }

        IEnumerator UpdateSlider()
        {
            // Waits one frame and then makes the slider recompute after the selection change.
            yield return null;
            _slider.ForceUpdate();
        }

        // Button price stuff
        public void SetNewGarageSlotPriceGC(uint price)
        {
            if (_newGarageButtonGC != null)
            {
                // Every price label on the button gets the same spaced text.
                foreach (UILabel newGaragePriceLabel in _newGarageButtonGC.newGaragePriceLabel)
                {
                    newGaragePriceLabel.text = price.ToStringWithSpacing();
                }
            }
        }

        public void SetNewGarageSlotPriceRP(uint price, uint slotsLeftToBuy)
        {
            if (_newGarageButtonRP != null)
            {
                foreach (UILabel newGaragePriceLabel in _newGarageButtonRP.newGaragePriceLabel)
                {
                    newGaragePriceLabel.text = price.ToStringWithSpacing() + "\nLeft: " + slotsLeftToBuy.ToStringWithSpacing();
                    // Example: a font size of 40 becomes 31. The scaling uses the label's current
                    // size, so each call with such a price shrinks it again.
                    if (price >= 100000)
                    {
                        // Resize the tomato to be about 4/5 size so it fits into garage view label
                        newGaragePriceLabel.fontSize = Mathf.RoundToInt(newGaragePriceLabel.fontSize * 0.775f);
                    }
                }
            }
        }

        /// <summary>
        /// garageId indexes slotObjects, so it must be below the bay count; the buy button after
        /// the bays has no GarageSlot. Id 3 shows as bay "04".
        /// </summary>
        public void SetCurrentGarageData(uint garageId, GarageSlotDependency garageSlotData)
        {
            string name = garageSlotData.name;
            string robotTier = RobotTier.GetRobotTierString(garageSlotData.robotTier);
            string numberCubes = garageSlotData.numberCubes.ToString();

            currentGarageNameLabel.text = name;
            currentRobotRatingLabel.text = robotTier;
            currentNumberCubesLabel.text = numberCubes;

            GarageSlot slot = slotObjects[(int)garageId].GetComponent<GarageSlot>() as GarageSlot;
            slot.robotNameLabel.text = name;
            slot.robotRatingLabel.text = thumbnailTierText + robotTier;
            slot.bigx2Label.enabled = garageSlotData.canBeRewarded;
            slot.smallx2Label.enabled = garageSlotData.canBeRewarded;
            bayNumberLabel.text = (garageId + 1).ToString("D2");
        }

        public void ForceUpdateCurrentSlot(uint garageId)
        {
            // Ids outside the owned bays are ignored; otherwise the mark makes LateUpdate
            // re-select that bay's toggle.
            if (garageId < _numSlots)
            {
                UIButton button = _labelGroup.buttonGOs[(int)garageId];
                _markCurrentSlot = true;
                _currentObject = button.tweenTarget.gameObject;

                _selectionHandler.SetSelectedSlot(garageId);
            }
        }

        void OnSlotChanged(uint garageId)
        {
            // Presenter event handler; it moves only the selection highlight, not the toggle
            // group.
            _selectionHandler.SetSelectedSlot(garageId);
        }

        void ClearSlots()
        {
            foreach (GameObject slotObject in slotObjects)
            {
                // Unity destroys these at the end of the frame, but the list is cleared at once so
                // new clones start from index 0.
                GameObject.Destroy(slotObject);
            }
            slotObjects.Clear();
        }

        // Dialogs
        public void ShowConfirmationDialog(uint cost, bool isRP)
        {
            // Shows the confirm dialog, then tints the "total" labels for the currency and swaps
            // the first matching icon sprite.
            confirmDialog.gameObject.SetActive(true);

            foreach (UILabel label in confirmDialog.GetComponentsInChildren<UILabel>())
            {
                if (label.gameObject.name.StartsWith("total"))
                {
                    if (isRP)
                    {
                        // This green matches the [31945f] markup in the Robo Points not-enough
                        // text, and the blue below matches [4185d0].
                        label.color = new Color(0.192f, 0.581f, 0.373f, 1f);
                    }
                    else
                    {
                        label.color = new Color(0.255f, 0.522f, 0.816f, 1f);
                    }
                }
            }

            foreach (UISprite sprite in confirmDialog.GetComponentsInChildren<UISprite>())
            {
                if (sprite.gameObject.name == "total GC icon")
                {
                    if (isRP)
                    {
                        sprite.spriteName = "Icon_RP_32x32";
                    }
                    else
                    {
                        sprite.spriteName = "Icon_GC_32x32";
                    }
                    break;
                }
            }

            garageSlotCostLabel.text = cost.ToStringWithSpacing();
        }

        public void CloseConfirmationDialog()
        {
            confirmDialog.gameObject.SetActive(false);
        }

        public void ShowNotEnoughMoneyDialog(bool isRpMethod)
        {
            // "Button Get GC" is hidden whichever currency is used; the title and body text are
            // then set per currency.
            notEnoughMoneyDialog.gameObject.SetActive(true);

            foreach (UIEventListener eventListener in notEnoughMoneyDialog.GetComponentsInChildren<UIEventListener>())
            {
                if(eventListener.gameObject.name == "Button Get GC")
                {
                    eventListener.gameObject.SetActive(false);
                    break;
                }                
            }

            foreach (UILabel label in notEnoughMoneyDialog.GetComponentsInChildren<UILabel>())
            {
                if (label.gameObject.name == "Label confirm cube title")
                {
                    if (isRpMethod)
                    {
                        label.text = "//  NOT ENOUGH ROBO POINTS";
                    }
                    else
                    {
                        label.text = "//  NOT ENOUGH GALAXY CASH";
                    }
                }
                else if (label.gameObject.name == "total GC title")
                {
                    if (isRpMethod)
                    {
                        // The bracketed hex and [-] are NGUI color markup around the currency
                        // name.
                        label.text = "Not enough [31945f]Robo Points[-] to purchase.\nYou can earn more Robo Points in battles.";
                    }
                    else
                    {
                        label.text = "Not enough [4185d0]Galaxy Cash[-] to purchase.\nYou can earn more Galaxy Cash in battles,\n[b]Battle Arena[/b] yields the most GC.";
                    }
                }
            }
        }

        public void CloseNotEnoughMoneyDialog()
        {
            notEnoughMoneyDialog.gameObject.SetActive(false);
        }

        // Robot name input field
        public void OnRobotNameChange()
        {
            // UIInput.current is the input that fired the submit event. The cleaned name is stored
            // through garageSlotEdit and the field is deselected.
            string newName = UIInput.current.value;
            newName = CleanName(newName);
            
            garageSlotEdit.SetCurrentSlotName(newName);
            robotNameInput.isSelected = false;
        }

        private string CleanName(string name)
        {
            // Example: " [MOD]Bot " trims to "[MOD]Bot", drops brackets to "MODBot", then becomes
            // " Bot". Trim runs first, so a leading space can remain, and the match is
            // case-sensitive, so "mod" is kept.
            name = name.Trim();
            name = name.Replace("[", string.Empty);
            name = name.Replace("]", string.Empty);
            name = name.Replace("<", string.Empty);
            name = name.Replace(">", string.Empty);
            name = name.Replace("MOD", " ");
            name = name.Replace("M0D", " ");

            return name;
        }
    }
}
