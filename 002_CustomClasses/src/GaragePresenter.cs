using System;
using System.Collections.Generic;
using Mothership;
using Services.Web;
using Services.Web.Internal;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

/// <summary>
/// Keeps the garage: the robot slots loaded from the server, which one is current, and the robot
/// built in the mothership. The garage view registers itself here and is filled from this data.
/// </summary>
internal sealed class GaragePresenter : IInitialize
{
    [Inject(true)]
    internal IServiceRequestFactory serviceFactory { private get; set; }

    [Inject(true)]
    internal IContainer container { private get; set; }

    [Inject(true)]
    internal ICubeInventory cubeInventory { private get; set; }

    [Inject(true)]
    internal GUIInputController guiInputController { private get; set; }

    public event Action OnInitialMachineBuilt = delegate { };
    /// <summary>
    /// A listener added once the garage has loaded is told at once, as a later one would be.
    /// </summary>
    public event Action OnGarageLoaded
    {
        add
        {
            _onGarageLoaded += value;
            if (isReady && !_loadingGarageData)
                value();
        }
        remove { _onGarageLoaded -= value; }
    }
    public event Action OnGarageSlotDataUpdated = delegate { };
    public event Action<uint> OnGarageSlotChange = delegate { };

    public bool externalLoadingCurrentlyHappening;

    public bool isReady { get; private set; }
    public bool isBuildingRobot { get; private set; }
    public bool isLoading { get { return _loadingGarageData || isBuildingRobot; } }

    public uint currentGarageSlot { get; private set; }

    internal GarageSlotEdit garageSlotEdit { get; private set; }
    internal MothershipPropActivator garagePropActivator { private get; set; }

    internal GarageView garageView
    {
        private get { return _garageView; }
        set
        {
            _garageView = value;
            if (_garageView != null)
            {
                _garageView.garageSlotEdit = garageSlotEdit;
                _garageView.garagePurchase = _garagePurchase;
            }
        }
    }

    public bool CurrentSlotRewardState
    {
        get { return CurrentSlot().canBeRewarded; }
        set { CurrentSlot().canBeRewarded = value; }
    }

    public uint CurrentSlotCubeCount { get { return CurrentSlot().numberCubes; } }

    public RobotClass CurrentSlotClass { get { return CurrentSlot().roboClass; } }

    GarageView _garageView;
    GarageSlotPurchase _garagePurchase;
    MothershipMachineLoadAndBuild _machineLoader;
    List<GarageSlotDependency> _slots = new List<GarageSlotDependency>();
    bool _loadingGarageData;
    Action _runWhenGarageLoaded;
    Action<string> _onCurrentNameChanged = delegate { };
    Action _onGarageLoaded = delegate { };

    public void OnDependenciesInjected()
    {
        _machineLoader = container.Inject(new MothershipMachineLoadAndBuild());
        garageSlotEdit = container.Inject(new GarageSlotEdit());
        _garagePurchase = container.Inject(new GarageSlotPurchase());

        LoadGarageData();
    }

    #region Garage data

    public void LoadGarageData(Action<LoadGarageDataRequestResponse> onLoaded = null)
    {
        _loadingGarageData = true;

        ILoadGarageDataRequest request = serviceFactory.Create<ILoadGarageDataRequest>();
        request.SetAnswer(new ServiceAnswer<LoadGarageDataRequestResponse>(response =>
        {
            _loadingGarageData = false;
            _slots = new List<GarageSlotDependency>(response.garageSlots);
            currentGarageSlot = response.currentGarageSlot;
            isReady = true;

            _onGarageLoaded();
            if (onLoaded != null)
                onLoaded(response);

            Action queued = _runWhenGarageLoaded;
            _runWhenGarageLoaded = null;
            if (queued != null)
                queued();

            if (IsGarageActive())
                PopulateView();
        }, behaviour =>
        {
            _loadingGarageData = false;
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }));
        request.Execute();
    }

    /// <summary>
    /// Drops the cached garage data so the slots are read from the server again.
    /// </summary>
    public void RefreshGarageData(Action onComplete)
    {
        CacheDTO.garageDataResponse = null;
        LoadGarageData(response => onComplete());
    }

    /// <summary>
    /// Runs at once when the garage is loaded and no load is pending, otherwise after the next
    /// load.
    /// </summary>
    public void RunWhenGarageLoaded(Action action)
    {
        if (isReady && !_loadingGarageData)
            action();
        else
            _runWhenGarageLoaded += action;
    }

    public void UpdateGarageSlot(GarageSlotDependency slot)
    {
        int index = _slots.FindIndex(s => s.garageSlot == slot.garageSlot);
        if (index >= 0)
            _slots[index] = slot;
        else
            _slots.Add(slot);

        OnGarageSlotDataUpdated();
    }

    /// <summary>
    /// Makes the slot current without telling listeners; used when the server already switched.
    /// </summary>
    public void SetGarageSlotSilent(uint slot)
    {
        currentGarageSlot = slot;
        CacheDTO.currentGarageSlot = new uint[] { slot };
    }

    public void RefreshCurrentGarageSlot()
    {
        if (CacheDTO.currentGarageSlot != null)
            currentGarageSlot = CacheDTO.currentGarageSlot[0];

        OnGarageSlotChange(currentGarageSlot);
        ShowCurrentSlot();
    }

    /// <summary>
    /// Marks the current robot's cubes as used in the inventory.
    /// </summary>
    public void SunkCubesInTheInventory()
    {
        cubeInventory.ClearSunkCubes();

        Dictionary<uint, uint> sunkCubes = CurrentSlot().sunkCubes;
        if (sunkCubes == null)
            return;

        foreach (KeyValuePair<uint, uint> pair in sunkCubes)
            cubeInventory.UseCubes((CubeTypeID)pair.Key, pair.Value);
    }

    GarageSlotDependency CurrentSlot()
    {
        return _slots.Find(s => s.garageSlot == currentGarageSlot);
    }

    #endregion

    #region Robot

    public void BuildInitialRobot()
    {
        isBuildingRobot = true;
        _machineLoader.BuildInitialMachine(() =>
        {
            isBuildingRobot = false;
            OnInitialMachineBuilt();
        });
    }

    public void LoadAndBuildRobotInMothership()
    {
        isBuildingRobot = true;
        _machineLoader.BuildGarageSlotMachine(currentGarageSlot, () =>
        {
            isBuildingRobot = false;
            OnGarageSlotDataUpdated();
        });
    }

    #endregion

    #region Robot name

    public void AddCurrentGarageNameChangedListener(Action<string> listener)
    {
        _onCurrentNameChanged += listener;
        if (isReady && !_loadingGarageData)
            listener(CurrentSlot().name);
    }

    public void RemoveCurrentGarageNameChangedListener(Action<string> listener)
    {
        _onCurrentNameChanged -= listener;
    }

    public void UpdateCurrentName()
    {
        _onCurrentNameChanged(CurrentSlot().name);
    }

    public void SetCurrentName(string name)
    {
        CurrentSlot().name = name;
        _onCurrentNameChanged(name);
        ShowCurrentSlot();
    }

    /// <summary>
    /// The selected name box holds the current robot's name to edit; the view renames the robot
    /// when the box is submitted (GarageView.OnRobotNameChange).
    /// </summary>
    public void OnSelectRobotNameInputBox(GameObject inputBox, bool selected)
    {
        if (selected)
            inputBox.GetComponent<UIInput>().value = CurrentSlot().name;
    }

    #endregion

    #region Garage screen

    internal void ShowGarage()
    {
        garagePropActivator.SwitchToGarageProp();
        garageView.Show();
        PopulateView();
    }

    internal void HideGarage()
    {
        garageView.Hide();
        garagePropActivator.OnLeaveGarageScreen();
    }

    internal bool IsGarageActive()
    {
        return garageView != null && garageView.IsActive();
    }

    public void SelectCurrentGarageSlotAndHideGarage()
    {
        guiInputController.ChangeScreenState(GuiScreens.Garage, GuiInputType.Hide);
    }

    public void ChangedGarageScreen()
    {
        if (IsGarageActive())
            PopulateView();
    }

    /// <summary>
    /// An open garage shows the current robot's name, tier and cube count, and its bay's labels.
    /// </summary>
    void ShowCurrentSlot()
    {
        if (IsGarageActive())
            garageView.SetCurrentGarageData(currentGarageSlot, CurrentSlot());
    }

    void PopulateView()
    {
        var request = serviceFactory.Create<ILoadGarageSlotCostRequest>();
        request.SetAnswer(new ServiceAnswer<GarageSlotCostAnswer>(cost =>
        {
            if (garageView != null)
            {
                garageView.PopulateSlots(_slots, currentGarageSlot, cost.costGC, cost.costRP, cost.leftToBuyForRP);
                garageView.ShowSlots();
            }
        }, ErrorWindow.ShowStandardErrorWindow));
        request.Execute();
    }

    #endregion
}
