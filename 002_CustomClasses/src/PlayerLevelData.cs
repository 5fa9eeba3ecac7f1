/*
 * Loads the LevelUpData list through ILoadPlayerLevelDataRequest right after injection and caches
 * it. OnLevelDataLoaded calls late subscribers at once and queues early ones until the load
 * completes. On failure the standard error window is shown, the list stays null, and queued
 * subscribers are never called.
 */
using System;
using System.Collections.Generic;
using Svelto.ServiceLayer;
using Svelto.IoC;

internal sealed class PlayerLevelData : IInitialize, IPlayerLevelData
{
    private List<LevelUpData> _playerLevelData;

    [Inject(true)]
    public IServiceRequestFactory serviceFactory
	{
        private get;
        set;
	}

    public void OnDependenciesInjected()
    {
        _playerLevelData = null; 

        var loadPlayerLevelData = serviceFactory.Create<ILoadPlayerLevelDataRequest>();
        var operation = loadPlayerLevelData.SetAnswer(
                new ServiceAnswer<List<LevelUpData>>(LoadPlayerLevelData, OnLoadFailed));

        operation.Execute();
    }

    public void OnLevelDataLoaded( Action<List<LevelUpData>> action )
    {
        if (_playerLevelData != null)
        {
            action(_playerLevelData);
            // Returning here keeps an immediately served caller from also being subscribed.
            return; 
        }

        OnDataLoaded += action; 
    }

    private void LoadPlayerLevelData(List<LevelUpData> dto)
    {
        _playerLevelData = dto;
        ValidatePlayerLevelData(); 
        // Queued subscribers stay attached after they are called.
        OnDataLoaded(_playerLevelData);
    }

    private void OnLoadFailed(ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }

    private void ValidatePlayerLevelData()
    {
        for (int i = 1; i < _playerLevelData.Count; i++)
        {
        }
    }

    private Action<List<LevelUpData>> OnDataLoaded = (List<LevelUpData> a) => { };
}
