/*
 * Caches the IDs of unlocked items from a load request and answers whether cubes or special items
 * are unlocked. Callbacks set before a load answer arrives are queued and run once it comes in.
 * Callbacks set after that run at once. A successful unlock request replaces the cache with the
 * server's list and then notifies item-unlock listeners. The unlock checks and UnlockNodes read
 * the list, so they need a completed load; before that the list is null.
 */
using System;
using System.Collections.Generic;
using Services;
using Svelto.IoC;
using Svelto.ServiceLayer;

internal sealed class UnlockedItemsData : IUnlockedItemsData
{
    List<uint> _unlockedItemsData;

    [Inject(true)]
    public IServiceRequestFactory serviceFactory { private get; set; }

    [Inject(true)]
    public ICubeCatalog cubeCatalog { private get; set; }

    [Inject(true)]
    public SpecialItems specialItems { private get; set; }

    public Action RunWhenUnlockedItemsLoaded
    {
        set
        {
            // A non-null list means a load has already answered, so the callback runs now instead
            // of waiting.
            if (_unlockedItemsData != null)
            {
                value();
            }
            else
            {
                _runWhenUnlockedCubesLoaded += value;
            }
        }
    }

    public Action<uint> RunWhenItemUnlocked { set { _runWhenItemUnlocked += value; } }

    public IServiceRequest CreateLoadDataServiceRequest ()
    {
        var serviceRequest = serviceFactory.Create<ILoadUnlockedCubesRequest>();

        // The request is returned without being executed, so the caller decides when to run it.
        serviceRequest.SetAnswer(new ServiceAnswer<List<uint>>(OnUnlockedCubesDataLoaded, OnLoadFailed));

        return serviceRequest;
    }

    public void Refresh(Action callBack)
    {
        // Assignment rather than += replaces any callbacks queued earlier with this one.
        _runWhenUnlockedCubesLoaded = callBack;

        var serviceRequest = 
            serviceFactory.Create<ILoadUnlockedCubesRequest>();
        serviceRequest.SetAnswer(new ServiceAnswer<List<uint>>(OnUnlockedCubesDataLoaded, OnLoadFailed));
        serviceRequest.ClearCache();
        serviceRequest.Execute();
    }

    void OnUnlockedCubesDataLoaded(List<uint> dto)
    {
        _unlockedItemsData = dto;
        _runWhenUnlockedCubesLoaded();
        // Resetting to a no-op makes each queued callback run once per load.
        _runWhenUnlockedCubesLoaded = () => { };
    }

    public void UnlockNodes(uint[] unlockedNodes)
    {
        // IDs are appended with no duplicate check, then OnNodesUnlocked listeners are raised.
        _unlockedItemsData.AddRange(unlockedNodes);
        OnNodesUnlocked(unlockedNodes);
    }

    /// <summary>
    /// This will be raised if we fail to load the data for any reason, including timeouts
    /// </summary>
    void OnLoadFailed(ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }

    public bool IsCubeUnlocked(CubeTypeID cube)
	{
		if (!cubeCatalog.IsCubeValid ((CubeTypeID)cube.ID))
			return false;

		if (cubeCatalog.IsCubeAlwaysUnlocked (cube))
			return true;

		// An ID of 0 means no unlocking cube. Otherwise the result follows that cube, so if B
		// unlocks A, asking about A returns the answer for B.
		CubeTypeID unlockingCube = cubeCatalog.GetUnlockingCube (cube);
		if (unlockingCube.ID != 0)
			return IsCubeUnlocked (unlockingCube);

		return _unlockedItemsData.Contains (cube.ID);
	}

    public bool IsSpecialItemUnlocked(uint itemID)
    {
        if (specialItems.IsItemValid(itemID) == false)
        {
            return false;
        }

        return _unlockedItemsData.Contains(itemID);
    }

    /// <summary>
    /// The empty delegate lets the event be raised without a null check.
    /// </summary>
    public event Action<uint[]> OnNodesUnlocked = delegate {};

    public void RequestUnlockItem(uint cubeId, uint techPointTier, Action<uint[], Dictionary<uint, uint>> onSuccess,
        Action onValidError, Action<ServiceBehaviour> onFailure)
    {
        // The request parameters are packed as a two-element array: the cube ID, then the tech
        // point tier.
        var serviceRequest = serviceFactory.Create<IUnlockCubeRequest, uint[]>(new[] {cubeId, techPointTier});
        serviceRequest.SetAnswer(new ServiceAnswer<UnlockCubeData>(unlockCubeData =>
        {
            if (unlockCubeData.success)
            {
                // This replaces the cached list and also fires and clears any pending load
                // callbacks before onSuccess runs.
                OnUnlockedCubesDataLoaded(new List<uint>(unlockCubeData.unlockedCubes));
                onSuccess(unlockCubeData.unlockedCubes, unlockCubeData.techPointBalance);
                _runWhenItemUnlocked(cubeId);            }
            else
            {
                onValidError();
            }
        }, onFailure));

        serviceRequest.Execute();
    }

    Action _runWhenUnlockedCubesLoaded = () => {};
    Action<uint> _runWhenItemUnlocked = (uint a) => {};
}

internal struct UnlockNodeRequestData
{
    public uint tier { get; set; }
    public Action<uint> unlockConfirmHandler { get; set; }
}
