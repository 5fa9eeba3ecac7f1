/*
 * Answers whether cubes or special items are unlocked, loads and refreshes that data, and unlocks
 * nodes while raising an event.
 */
using System;
using System.Collections.Generic;
using Svelto.ServiceLayer;

public interface IUnlockedItemsData
{
    Action RunWhenUnlockedItemsLoaded { set; }
    Action<uint> RunWhenItemUnlocked { set; }

    event Action<uint[]> OnNodesUnlocked;

    void UnlockNodes(uint[] unlockedNodes);
    IServiceRequest CreateLoadDataServiceRequest();
    bool IsCubeUnlocked(CubeTypeID cube);
    bool IsSpecialItemUnlocked(uint itemID);
    /// <summary>
    /// Takes three callbacks: success with node ids and a uint-to-uint map, a valid error, or a
    /// failure carrying ServiceBehaviour.
    /// </summary>
    void RequestUnlockItem(uint itemId, uint tier, Action<uint[], Dictionary<uint, uint>> onSuccess, Action onValidError, Action<ServiceBehaviour> onFailure);
    void Refresh(Action callBack);
}
