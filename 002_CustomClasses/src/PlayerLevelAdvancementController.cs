/*
 * Computes progress toward the next player level from three inputs that arrive asynchronously: the
 * current level, the per-level RP thresholds, and total RP earned. uint.MaxValue and null mark
 * inputs not yet received. Once all three are present, progress is computed and both loaded and
 * changed subscribers are notified, and this repeats on any later input update. ServerAwardedRP
 * adds points locally, forwards them to totalRPEarned, advances the level while thresholds allow,
 * then publishes the new progress.
 */
using System;
using System.Collections.Generic;
using Svelto.IoC;

internal sealed class PlayerLevelAdvancementController : IInitialize, IPlayerLevelAdvancementController
{
    /// <summary>
    /// MaxValue sentinels mean "not received yet" for TryInitializeData and
    /// OnPlayerLevelProgressLoaded.
    /// </summary>
    private uint _localPlayerLevel = uint.MaxValue;
    private uint _localTotalRPEarned = uint.MaxValue;
    private float _playerLevelProgress = float.MaxValue;
    private List<LevelUpData> _localLevelData;

    [Inject(true)]
    public IPlayerLevelData playerLevelData 
    { 
        private get; 
        set; 
    }

    [Inject(true)]
    public IPlayerLevel playerLevel
    {
        private get;
        set;
    }

    [Inject(true)]
    public ITotalRPEarned totalRPEarned
    {
        private get;
        set;
    }

    public void OnDependenciesInjected()
    {
        playerLevel.OnPlayerLevelChanged(OnPlayerLevelLoad);
        playerLevelData.OnLevelDataLoaded(OnPlayerLevelDataLoad);
        totalRPEarned.OnTotalRPEarnedLoaded(OnTotalRPEarnedUpdated);
        // Both the initial load and later changes of the total go through the same handler.
        totalRPEarned.OnTotalRPEarnedChanged(OnTotalRPEarnedUpdated);
    }
    
    public void OnPlayerLevelProgressLoaded(System.Action<float> action)
    {
        // A caller that arrives after progress is known is called once and not subscribed; earlier
        // callers stay subscribed.
        if (_playerLevelProgress != float.MaxValue)
        {
            action(_playerLevelProgress);
        }
        else
        {
            OnProgressLoaded += action;
        }
    }

    public void OnPlayerLevelProgressChanged(System.Action<float> action)
    {
        OnProgressChanged += action;
    }

    public void RemovePlayerLevelProgressLoaded(System.Action<float> action)
    {
        OnProgressLoaded -= action;
    }

    public void RemovePlayerLevelProgressChanged(System.Action<float> action)
    {
        OnProgressChanged -= action;
    }

    public void ServerAwardedRP(uint numRoboPoints)
    {
        _localTotalRPEarned += numRoboPoints;
        // The award is forwarded as an int.
        totalRPEarned.ChangeTotalRPEarned((int)numRoboPoints);
        CheckForLevelUp();

        OnProgressChanged(CalculateLevelProgress());
    }

    private void OnPlayerLevelLoad(uint level)
    {
        _localPlayerLevel = level;
        TryInitializeData();
    }

    private void OnPlayerLevelDataLoad(List<LevelUpData> pldList)
    {
        _localLevelData = pldList;
        TryInitializeData();
    }

    private void OnTotalRPEarnedUpdated(uint total)
    {
        _localTotalRPEarned = total;
        TryInitializeData();
    }

    private void TryInitializeData()
    {
        if (_localPlayerLevel != uint.MaxValue && _localLevelData != null && _localTotalRPEarned != uint.MaxValue)
        {
            InitializeData();
        }
    }

    private void InitializeData()
    {
        CalculateLevelProgress();

        // Loaded subscribers are never removed here, so each later input update that re-runs this
        // notifies them again.
        OnProgressLoaded(_playerLevelProgress);
        OnProgressChanged(_playerLevelProgress);
    }

    private void CheckForLevelUp()
    {
        // Each threshold is the cumulative total needed to leave that level, and the level is
        // capped at the last index; with thresholds [100, 250, 450], level 0 and 260 RP, the level
        // steps to 1, then 2, and stops because 260 < 450.
        while (_localTotalRPEarned >= _localLevelData[(int)_localPlayerLevel].pointsRequiredToGetNextLevel &&
            _localPlayerLevel < _localLevelData.Count - 1)
        {
            _localPlayerLevel++;
            // Each step notifies PlayerLevel separately.
            playerLevel.SetPlayerLevelAfterLoad(_localPlayerLevel);
        }
    }

    //progress to next level
    private float CalculateLevelProgress()
    {
        // With thresholds [100, 250, 450], level 1 and 175 RP, the result is (175 − 100) / (250 −
        // 100) = 0.5.
        UInt32 upperThreshold = _localLevelData[(int)_localPlayerLevel].pointsRequiredToGetNextLevel;
        UInt32 lowerThreshold = 0;
        if (_localPlayerLevel != 0)
        {
            lowerThreshold = _localLevelData[(int)_localPlayerLevel - 1].pointsRequiredToGetNextLevel;
        }

        if (upperThreshold > lowerThreshold)
        {
            _playerLevelProgress = UnityEngine.Mathf.Clamp01((float)(_localTotalRPEarned - lowerThreshold) / (upperThreshold - lowerThreshold));
        }
        else
        {
            // When the upper threshold is not above the lower, progress counts as complete.
            _playerLevelProgress = 1f;
        }

        return _playerLevelProgress;
    }

    private Action<float> OnProgressLoaded = (float a) => { };
    private Action<float> OnProgressChanged = (float a) => { };
}
