/*
 * Runs the robot shop screen. Show hides the garage robot, opens a loading dialog, fetches the
 * item list once and then the selected robot. The robot's cubes are built as static objects that
 * Hide destroys before rebuilding the garage robot. Selection is tracked by two list positions:
 * _requestedItemIndex is what the view asked for and _currentItemIndex is what is built, so
 * LoadRobotIfNecessary requests data only when they differ or nothing is loaded. Buying flows from
 * StartBuyRobotPurchase through a wallet callback, a confirmation dialog and a buy request, to a
 * garage refresh that ends by raising OnBoughtRobotLoaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Mothership;
using Svelto.ServiceLayer;
using Svelto.IoC;
using Svelto.DataStructures;
using CustomClasses;

internal sealed class RobotShopController
{
    [Inject(true)] internal IGameObjectFactory gameObjectFactory { private get; set; }
    [Inject(true)] internal IServiceRequestFactory serviceFactory { private get; set; }
    [Inject(true)] internal GUIInputController inputController { private get; set; }
    [Inject(true)] internal MachineUpdater machineUpdater { private get; set; }
    [Inject(true)] internal GaragePresenter garage { private get; set; }
    [Inject(true)] internal IWallet wallet { private get; set; }
    [Inject(true)] internal ICPUPower cpuPower { private get; set; }
    [Inject(true)] internal ICPUBonus cpuBonus { private get; set; }
    [Inject(true)] internal ICubeInventory inventory { private get; set; }
    [Inject(true)] internal IEditorCubeFactory cubeFactory { private get; set; }
    [Inject(true)] internal IUnlockedItemsData unlockedItemsData { private get; set; }
    [Inject(true)] internal PremiumMembership premiumMembership { private get; set; }
    [Inject(true)] internal IRobotTier robotTier { private get; set; }

    [Inject(true)] internal CubeRatingData cubeRating { private get; set; }
    [Inject(true)] internal CubeCatalog catalog { private get; set; }
    [Inject(true)] internal CustomClasses.Roboshop.RobotShopBayColourifier colourifier { private get; set; }

    public RobotShopView robotShopView { private get; set; }
    public MothershipPropActivator propView { private get; set; }


    private GameObject _loadingIcon;
    /// <summary>
    /// Replaced wholesale by the server list. The indices below are positions in it, while each
    /// item's own index field is what the buy request sends.
    /// </summary>
    private List<RobotShopItem> _items = new List<RobotShopItem>();
    /// <summary>
    /// Cube objects of the displayed robot, owned here. DestroyMachine destroys and clears them
    /// before any rebuild and on Hide.
    /// </summary>
    private FasterList<GameObject> _gameObjects = new FasterList<GameObject>();
    private bool _itemListLoaded;
    private bool _robotLoaded;
    private uint _currentItemIndex;
    private uint _requestedItemIndex;
    /// <summary>
    /// Both events start with an empty delegate, so raising them never meets a null invocation
    /// list.
    /// </summary>
    public event Action<string> OnSlotChanged = delegate { };
    public event Action<uint> OnBoughtRobotLoaded = delegate { };


    public bool ViewedItemIsFree
    {
        // Valid only after the item list has loaded, because the list starts empty and indexing it
        // throws.
        get { return _items[(int)_requestedItemIndex].price == 0; }
    }


    #region States

    public GUIShowResult Show()
    {
        // While the garage is still loading, the shop refuses to open and leaves the view
        // untouched.
        if (garage.isLoading)
        {
            return GUIShowResult.NotShowed;
        }

        robotShopView.Show();
        propView.SwitchToRobotShopProp();
        machineUpdater.HideCurrentMachine();

        ShowLoadingScreen("Loading Roboshop");
        // The item list is fetched once per controller. Later shows skip straight to the robot
        // check.
        if (!_itemListLoaded)
        {
            var request = serviceFactory.Create<ILoadRobotShopItemListRequest>();
            request.SetAnswer(new ServiceAnswer<LoadRobotShopItemListRequestResponse>(OnRobotShopItemListLoaded, OnRobotShopOperationFailed));
            request.Execute();
        }
        else
        {
            LoadRobotIfNecessary();
        }


        return GUIShowResult.Showed;
    }


    public bool Hide()
    {
        // Cleared because DestroyMachine below removes the cubes, so the next Show must request
        // the robot again even if the index is unchanged.
        _robotLoaded = false;
        robotShopView.Hide();
        propView.OnLeaveRobotShopScreen();

        DestroyMachine();
        garage.LoadAndBuildRobotInMothership();
        garage.UpdateCurrentName();
        
        return true;
    }


    public bool IsActive()
    {
        return robotShopView.IsActive;
    }

    #endregion


    #region Loading screen management

    public void ShowLoadingScreen(string displayedText = "Contacting the server")
    {
        // Only one dialog exists at a time, and a second call keeps the first text. For example,
        // Show opens "Loading Roboshop", then LoadRobotIfNecessary asks for "Loading Robot", and
        // the text stays "Loading Roboshop".
        if (_loadingIcon == null)
        {
            _loadingIcon = gameObjectFactory.Build("GenericLoadingDialog");
            _loadingIcon.name = "RobotShopLoadingScreen";
            _loadingIcon.SetActive(true);
            _loadingIcon.GetComponent<GenericLoadingScreen>().text = displayedText;

            // Marks input as blocked by a dialogue. HideLoadingScreen releases it.
            inputController.ShowingErrorDialogue(true);
        }
    }


    public void HideLoadingScreen()
    {
        if (_loadingIcon != null)
        {
            // The field is not reset; both null checks rely on Unity's == reporting a destroyed
            // object as null.
            UnityEngine.Object.Destroy(_loadingIcon);

            inputController.ShowingErrorDialogue(false);
        }
    }
    #endregion
    /// <summary>
    /// Shared failure handler for the list, robot and buy requests. It closes the dialog so input
    /// is released before the error window.
    /// </summary>
    private void OnRobotShopOperationFailed(ServiceBehaviour behaviour)
    {
        HideLoadingScreen();
        
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }
    
    private void OnRobotShopItemListLoaded(LoadRobotShopItemListRequestResponse data)
    {
        _items = data.robotShipItemList;
        _itemListLoaded = true;
        robotShopView.DisplayItems(_items);
        LoadRobotIfNecessary();
    }


    /// <summary>
    /// With requested 2, current 2 and a robot loaded, it only closes the dialog. Selecting 3 sends
    /// a new request.
    /// </summary>
    private void LoadRobotIfNecessary()
    {
        if (!_robotLoaded || _requestedItemIndex != _currentItemIndex)
        {
            _robotLoaded = false;

            ShowLoadingScreen("Loading Robot");

            // Sends the list position, not the item's own index field.
            var request = serviceFactory.Create<ILoadRobotShopItemDataRequest, uint>(_requestedItemIndex);
            request.SetAnswer(new ServiceAnswer<LoadRobotShopItemDataRequestResponse>(OnRobotShopItemDataLoaded, OnRobotShopOperationFailed));
            request.Execute();
        }
        else
        {
            HideLoadingScreen();
        }
    }
    

    private void OnRobotShopItemDataLoaded(LoadRobotShopItemDataRequestResponse data)
    {
        DestroyMachine();
        var machineModel = new MachineModel(data.robotData);
        BuildMachine(machineModel);

        HideLoadingScreen();

        _robotLoaded = true;
        // Updated only on success. After a failure _robotLoaded stays false, so the next selection
        // or show retries.
        _currentItemIndex = _requestedItemIndex;

        var requestedItem = _items[(int) _requestedItemIndex];
        // Tier is stored as a number and turned into display text here.
        propView.SetRobotName(requestedItem.robotName, RobotTier.GetRobotTierString(requestedItem.tier));
        
        robotShopView.OnRobotSelected(requestedItem);

        UpdateGarageColour(requestedItem);
        // Fires last, after the view and bay colour reflect the new robot.
        OnSlotChanged(requestedItem.robotName);
    }


    /// <summary>
    /// Recolours the Roboshop table based on if it's a normal Roboshop robot or a premium Garage Upgrade.
    /// </summary>
    private void UpdateGarageColour(RobotShopItem robot)
    {
        // Garage-replacement items tint the bay gold; others restore the default colour.
        if (robot.garageReplacement)
        {
            //Gold like colour
            colourifier.Recolour(null, new Color(0.811f, .78f, 0.1f));
        }
        else
        {
            colourifier.RevertToDefault();
        }
    }


    public void OnRobotSelected(uint index)
    {
        _requestedItemIndex = index;
        LoadRobotIfNecessary();
    }


    #region Buying


    /// <summary>
    /// Waits for the current wallet balance before showing the purchase dialog.
    /// </summary>
    public void StartBuyRobotPurchase()
    {
        // The dialog appears only when the wallet next reports a balance through this listener.
        wallet.AddWalletChangedListener(ShowPurchaseDialog);
    }


    private void ShowPurchaseDialog(uint sc, uint hc)
    {
        // Unsubscribes first so each StartBuyRobotPurchase shows at most one dialog.
        wallet.RemoveWalletChangedListener(ShowPurchaseDialog);

        var requestedItem = _items[(int) _requestedItemIndex];
        // Compares against hc only; sc is ignored. With price 500, an hc of 500 opens confirmation
        // and an hc of 499 shows the not-enough-money dialog.
        if (requestedItem.price <= hc)
        {
            robotShopView.ShowConfirmationDialog(requestedItem.price);
        }
        else
        {
            robotShopView.ShowNotEnoughMoneyDialog();
        }
    }


    public void SendPurchaseRequest()
    {
        robotShopView.CloseConfirmationDialog();
        ShowLoadingScreen();

        // Reads the robot currently built (_currentItemIndex) and sends its index field.
        var requestIndex = _items[(int) _currentItemIndex].index;
        var request = serviceFactory.Create<IBuyRobotRequest, uint>(requestIndex);
        request.SetAnswer(new ServiceAnswer<BuyRobotResponse>(OnRobotShopItemBuySuccess, OnRobotShopOperationFailed));
        request.Execute();
    }


    public void CancelPurchase()
    {
        robotShopView.CloseConfirmationDialog();
    }
    

    public void CloseNotEnoughMoney()
    {
        robotShopView.CloseNotEnoughMoneyDialog();
    }


    private void OnRobotShopItemBuySuccess(BuyRobotResponse data)
    {
        HideLoadingScreen();

        // Slot metadata is taken from the requested item.
        var itemData = _items[(int) _requestedItemIndex];
        var record = new GarageSlotDependency(data.garageSlotIndex);
        //      name    tier
        record.name = itemData.robotName;
        record.robotTier = itemData.tier;
        record.canBeRewarded = true;
        record.sunkCubes = data.addedCubes;
        //      cubes
        var unlockedCubes = new List<uint>();
        // Each entry pairs a cube type id with a count that is added to the inventory. Types not
        // yet unlocked are collected as they pass.
        foreach (var resourceDict in data.addedCubes)
        {
            inventory.AddCubes((CubeTypeID)resourceDict.Key, resourceDict.Value);
            if (!unlockedItemsData.IsCubeUnlocked((CubeTypeID)resourceDict.Key))
            {
                unlockedCubes.Add(resourceDict.Key);
            }
        }
        garage.UpdateGarageSlot(record);

        // Switches to the new slot without the usual notifications, before the CPU bonus, wallet
        // and premium state refresh.
        garage.SetGarageSlotSilent(data.garageSlotIndex);
        cpuBonus.SetCPUBonus(data.cpuBonus);

        wallet.RefreshBalance();
        premiumMembership.LoadPremiumUserState(true);

        // Closes all screens before the garage data reload, which builds the new robot in the
        // mothership.
        inputController.ToggleScreenViaShortcut(GuiScreens.None);
        // The lambda captures the slot and name because the garage callback passes only the
        // response.
        garage.LoadGarageData((response) => OnGarageDataLoadedAfterPurchase(response, data.garageSlotIndex, itemData.robotName));
    }
    #endregion


    private void OnGarageDataLoadedAfterPurchase(LoadGarageDataRequestResponse response, uint slot, string name)
    {
        //flush the cached model so it is rebuilt from the new data
        Services.Web.Internal.CacheDTO.garageSlots[slot].machineModel = null;

        garage.LoadAndBuildRobotInMothership();
        garage.SetCurrentName(name);
        try
        {
            // Subscriber exceptions are logged here so they cannot break the rest of the purchase
            // callback chain.
            if (OnBoughtRobotLoaded != null)
            {
                OnBoughtRobotLoaded(slot);
            }
        }
        catch (System.Exception e)
        {
            Utility.Console.LogError(e);
        }
    }


    #region Machine management

    private void BuildMachine(MachineModel machineModel)
    {
        // Cubes whose type is missing from the catalog are logged and skipped, and the rest of the
        // robot is still built.
        foreach (var cube in machineModel.DTO.cubes)
        {
            if (catalog.CubeTypeDataOf((CubeTypeID) cube.iID) != null)
            {
                // Grid coordinates are scaled to world space at player scale, and the rotation
                // index becomes a quaternion.
                var cubeGameObject = cubeFactory.BuildStaticCube((CubeTypeID) cube.iID,
                    GridScaleUtility.GridToWorld(cube.gridLocation, MachineScale.PlayerData),
                    CubeData.IndexToQuatUnsafe(cube.rotationIndex), TargetType.Player);
                _gameObjects.Add(cubeGameObject);
            }
            else //should not be blocker
            {
                Utility.Console.LogError(string.Format("[{0}] Invalid cube ID {1}", GetType().Name, cube.iID));
            }
        }
    }


    private void DestroyMachine()
    {
        for (int i = 0; i < _gameObjects.Count; i++)
            UnityEngine.Object.Destroy(_gameObjects[i]);
        _gameObjects.Clear();
    }
    #endregion


    public void GoToFeatureURL()
    {
        // Uses the built robot's item. A null or empty URL does nothing.
        var requestedItem = _items[(int) _currentItemIndex];
        if (!string.IsNullOrEmpty(requestedItem.featureURL))
            Application.OpenURL(requestedItem.featureURL);
    }
}
