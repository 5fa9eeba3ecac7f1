/*
 * Holds the local player's level in a one-element array and starts loading it through
 * ILoadPlayerLevelRequest as soon as dependencies are injected. Change subscribers get the current
 * level immediately if it is known, then every later change. After-loading subscribers are
 * notified only through SetPlayerLevelAfterLoad. Both delegates start as empty lambdas, so
 * invoking them needs no null check.
 */
using Svelto.ServiceLayer;
using Svelto.IoC;
using System;

internal sealed class PlayerLevel : IInitialize, IPlayerLevel
{
    private uint[] _playerLevel;

    [Inject(true)]
    public IServiceRequestFactory serviceFactory 
    { 
        private get; 
        set; 
    }

    public void OnDependenciesInjected()
    {
        RetrivePlayerLevel();
    }

    public void OnPlayerLevelChanged(Action<uint> action)
    {
        // Before any level exists, nothing is called now; the subscriber hears the first load or
        // update.
        if(_playerLevel != null)
        {
            action(_playerLevel[0]);
        }

        OnDataChanged += action;
    }

    public void UnregisterOnPlayerLevelChanged(Action<uint> action)
    {
        OnDataChanged -= action;
    }

    public void OnPlayerLevelChangedAfterLoading(Action<uint> action)
    {
        OnDataChangedAfterLoading += action;
    }

    public void UnregisterOnPlayerLevelChangedAfterLoading(Action<uint> action)
    {
        OnDataChangedAfterLoading -= action;
    }

    public void UpdatePlayerLevel(uint newLevel)
    {
        // Replaces the array and always notifies, even when the level is unchanged or nothing has
        // loaded yet.
        _playerLevel = new uint[1];
        _playerLevel[0] = newLevel;

        OnDataChanged(_playerLevel[0]);
    }

    private bool SetPlayerLevel(uint newLevel)
    {
        bool levelChanged = false;
        // Notifies only when a level is already held and differs; with level 4 stored, setting 4
        // returns false and stays silent, and before loading every call returns false.
        if(_playerLevel != null && _playerLevel[0] != newLevel)
        {
            _playerLevel[0] = newLevel;
            levelChanged = true;
        }
        if (levelChanged)
        {
            OnDataChanged(_playerLevel[0]);
            return true;
        }
        return false;
    }

    public bool SetPlayerLevelAfterLoad(uint newLevel)
    {
        if (SetPlayerLevel(newLevel))
        {
            OnDataChangedAfterLoading(newLevel);
            return true;
        }
        return false;
    }

    private void RetrivePlayerLevel()
    {
        var loadPlayerLevelRequest = serviceFactory.Create<ILoadPlayerLevelRequest>();

        var operation = loadPlayerLevelRequest.SetAnswer(
            new ServiceAnswer<uint[]>(OnLoadSuccess, OnLoadFail));

        operation.Execute();
    }

    private void OnLoadSuccess(uint[] result)
    {
        // A load result that arrives after UpdatePlayerLevel has already set a level is ignored.
        if (_playerLevel == null)
        {
            _playerLevel = result;
            OnDataChanged(_playerLevel[0]);
        }
    }

    private void OnLoadFail(ServiceBehaviour behaviour)
    {
        // On failure the level stays null, so no subscriber is notified.
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }

    private Action<uint> OnDataChanged = (uint a) => { };
    private Action<uint> OnDataChangedAfterLoading = (uint a) => { };
}
