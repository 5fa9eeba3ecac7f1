/*
 * Holds the player's total RP as a one-element array, loaded from a web service request once
 * dependencies are injected. Load callbacks either run at once or wait for the load. Change
 * callbacks fire on every update or increment. A value set through UpdateTotalRPEarned before the
 * load completes wins over the server result.
 */
using UnityEngine;
using Svelto.ServiceLayer;
using System;
using Svelto.IoC;
using Services.Web.Internal;

internal sealed class TotalRPEarned : IInitialize, ITotalRPEarned
{
    private Action<uint> OnDataLoaded = delegate { };
    private Action<uint> OnDataChanged = delegate { };

    private uint[] _totalRPEarned;

    [Inject(true)]
    public IServiceRequestFactory serviceFactory
    {
        private get;
        set;
    }

    public void OnDependenciesInjected()
    {
        RetriveTotalRPEarned();
    }

    public void OnTotalRPEarnedLoaded(Action<uint> action)
    {
        if (_totalRPEarned != null)
        {
            // Already loaded: the callback runs at once and is not stored.
            action.Invoke(_totalRPEarned[0]);  
        }
        else
        {
            OnDataLoaded += action;
        }
    }

    public void OnTotalRPEarnedChanged(Action<uint> action)
    {
        OnDataChanged += action;
    }

    public void UpdateTotalRPEarned(uint totalRP)
    {
        // A new array replaces any loaded one, so a later OnLoadSuccess finds it non-null and
        // ignores the server value.
        _totalRPEarned = new uint[1];
        _totalRPEarned[0] = totalRP;

        CacheDTO.playerLevelProgress = totalRP; // This is actually set by the server when the replay is sent, but put this here just in case

        OnDataChanged(_totalRPEarned[0]);
    }

    public void ChangeTotalRPEarned(int incrementAmount)
    {
        if (_totalRPEarned != null)
        {
            // Arithmetic is done as int so a negative increment works, e.g. 100 + (-30) gives 70.
            int newRP = (int)_totalRPEarned[0] + incrementAmount;
            _totalRPEarned[0] = (uint) newRP;

            OnDataChanged(_totalRPEarned[0]);
        }
    }

    private void RetriveTotalRPEarned()
    {
        IServiceRequest request = serviceFactory.Create<ILoadTotalRPEarnedRequest>().
            SetAnswer(new ServiceAnswer<uint[]>(OnLoadSuccess, OnLoadFail));
        request.Execute();
    }

    private void OnLoadSuccess(uint[] result)
    {
        if (_totalRPEarned == null) // Make sure it hasn't been loaded yet
        {
            _totalRPEarned = result;

            // Load callbacks fire first; then ChangeTotalRPEarned(0) leaves the value as it is but
            // also notifies change listeners.
            OnDataLoaded(_totalRPEarned[0]);
            ChangeTotalRPEarned(0);
        }
    }

    private void OnLoadFail(ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }
}
