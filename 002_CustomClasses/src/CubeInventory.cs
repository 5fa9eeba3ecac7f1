/*
 * Keeps the player's cube inventory in two maps keyed by cube type ID: one holds how many of each
 * type are owned, the other how many are sunk (in use). Owned counts come from a load request
 * fired on framework start and again on every Refresh. Each successful load replaces the owned
 * map, zeroes every sunk count, then runs the callbacks queued through RunWhenInventoryLoaded or
 * Refresh. Use, return and add calls change the counts in memory and raise OnCubeCountChanged for
 * the affected type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fabric;
using Simulation;
using Svelto.Context;
using Svelto.IoC;

internal sealed class CubeInventory : IWaitForFrameworkInitialization, ICubeInventory
{
    [Inject(true)]
    public Svelto.ServiceLayer.IServiceRequestFactory serviceFactory { private get; set; }

    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check.
    /// </summary>
    public event Action<CubeTypeID, uint> OnCubeCountChanged = (a, b) => { };

    public System.Action RunWhenInventoryLoaded
    {
        set
        {
            // _cubeOwned is only assigned by a load, so a non-null value means the inventory has
            // arrived and the callback runs at once instead of waiting.
            if (_cubeOwned != null)
            {
                value();
            }
            else
            {
                _runWhenInventoryLoaded += value;
            }
        }
    }

    public void OnFrameworkInitialized()
    {
        var non = serviceFactory
            .Create<ILoadUserCubeInventoryRequest>()
            .SetAnswer(new Svelto.ServiceLayer.ServiceAnswer<Dictionary<uint, uint>>(LoadUserCubes, OnLoadFailed));

        non.Execute();
    }

    public void ReturnCubesAndRefresh(IEnumerable<InstantiatedCube> cubes, Action onComplete)
    {
        foreach (InstantiatedCube cube in cubes)
        {
            ReturnCube(cube.persistentCubeData.cubeType);
        }

        Refresh(onComplete);
    }

    public void Refresh(Action onComplete = null)
    {
        if (onComplete != null)
        {
            // The callback is queued, not run: it fires only after the next successful load, and
            // if that load fails it stays queued for a later one.
            _runWhenInventoryLoaded += onComplete;
        }

        var non = serviceFactory
            .Create<ILoadUserCubeInventoryRequest>()
            .SetAnswer(new Svelto.ServiceLayer.ServiceAnswer<Dictionary<uint, uint>>(LoadUserCubes, OnLoadFailed));

        non.Execute();
    }

    private void OnLoadFailed(Svelto.ServiceLayer.ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }

    private void LoadUserCubes(Dictionary<uint, uint> dto)
    {
        // The answer dictionary itself becomes the owned map, so later AddCubes and SetCubeTotal
        // calls write into it.
        _cubeOwned = dto;
        // Sunk counts are rebuilt with the same keys, all set to zero, so any usage tracked before
        // a refresh is discarded.
        _sunkCubes = new Dictionary<uint, uint>(dto);

        foreach (KeyValuePair<uint, uint> pair in dto)
        {
            _sunkCubes[pair.Key] = 0;
        }

        foreach (KeyValuePair<uint, uint> pair in _cubeOwned)
        {
            // Here the event carries the owned total; the mutating methods below pass the left
            // count instead.
            OnCubeCountChanged(new CubeTypeID(pair.Key), pair.Value);
        }

        _runWhenInventoryLoaded();
        // Reset after running so each queued callback fires only once.
        _runWhenInventoryLoaded = () => { };
    }

    private void UpdateUserCubes(Dictionary<uint, uint> dto)
    {
        _cubeOwned = dto;

        foreach (KeyValuePair<uint, uint> pair in _cubeOwned)
        {
            OnCubeCountChanged(new CubeTypeID(pair.Key), pair.Value);
        }
    }

    public uint GetCubeTotalOwnedCount(CubeTypeID type)
    {
        if (IsCubeOwned(type))
        {
            return _cubeOwned[type.ID];
        }

        return 0;
    }

    public uint GetCubeLeftCount(CubeTypeID type)
    {
        uint leftCount = 0;

        if (IsCubeOwned(type))
        {
            uint owned = _cubeOwned[type.ID];
            uint sunk = _sunkCubes[type.ID];

            // Example: owned 3, sunk 5 logs missing -2, because the unsigned difference wraps and
            // the int cast brings it back, and 0 is reported as left.
            if (owned < sunk)
            {
                Utility.Console.LogError(string.Format("more cubes sunk than owned: {0}. owned: {1}, sunk: {2}. missing: {3}", type.ID, owned, sunk, (int)(owned - sunk)));
                leftCount = 0;
            }
            else
            {
                leftCount = owned - sunk;
            }
        }

        return leftCount;
    }

    public uint GetCubesOverSunkCount(CubeTypeID type)
    {
        uint count = 0;

        if (IsCubeOwned(type))
        {
            uint owned = _cubeOwned[type.ID];
            uint sunk = _sunkCubes[type.ID];

            // Non-zero only when more are sunk than owned; owned 3 and sunk 5 gives 2.
            if (owned < sunk)
            {
                count = sunk - owned;
            }
        }

        return count;
    }

    public uint GetCubeUsedCount(CubeTypeID type)
    {
        if (!IsCubeOwned(type))
        {
            return 0;
        }

        return _sunkCubes[type.ID];
    }

    public void UseCubes(CubeTypeID type, uint amount)
    {
        AmendCubeUsed(type, (int)amount);
    }

    public void UseCube(CubeTypeID type)
    {
        UseCubes(type, 1);
    }

    public void ReturnCube(CubeTypeID type)
    {
        AmendCubeUsed(type, -1);
    }

    public void ClearSunkCubes()
    {
        List<uint> keys = new List<uint>(_sunkCubes.Keys);

        foreach (uint key in keys)
        {
            _sunkCubes[key] = 0;
        }
    }

    public void AddCubes(CubeTypeID type, uint amount)
    {
        if (_cubeOwned.ContainsKey(type.ID))
        {
            _cubeOwned[type.ID] += amount;
        }
        else
        {
            _cubeOwned.Add(type.ID, amount);
            _sunkCubes.Add(type.ID, 0);
        }

        OnCubeCountChanged(type, GetCubeLeftCount((CubeTypeID)type.ID));
    }

    /// <summary>
    /// Overwrites the owned total but keeps any existing sunk count, adding a zero sunk entry only
    /// for a new type.
    /// </summary>
    public void SetCubeTotal(CubeTypeID type, uint total)
    {
        _cubeOwned[type.ID] = total;

        if (!_sunkCubes.ContainsKey(type.ID))
        {
            _sunkCubes[type.ID] = 0;
        }

        OnCubeCountChanged(type, GetCubeLeftCount((CubeTypeID)type.ID));
    }

    private void AmendCubeUsed(CubeTypeID type, int amount)
    {
        int oldAmount = (int)_sunkCubes[type.ID];
        oldAmount += amount;

        // The clamp floors the result at zero, so returning a cube whose sunk count is 0 leaves it
        // at 0 instead of wrapping the uint.
        _sunkCubes[type.ID] = (uint)Mathf.Clamp(oldAmount, 0, oldAmount);

        OnCubeCountChanged(type, GetCubeLeftCount((CubeTypeID)type.ID));
    }

    public bool IsCubeOwned(CubeTypeID type)
    {
        // True whenever the type has an entry, even with a count of zero; the getters above index
        // both maps once this passes.
        if (_cubeOwned.ContainsKey(type.ID))
        {
            return true;
        }

        return false;
    }

    private System.Action _runWhenInventoryLoaded = () => { };
    private Dictionary<uint, uint> _cubeOwned;
    private Dictionary<uint, uint> _sunkCubes;
}
