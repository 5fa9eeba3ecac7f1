/*
 * Registers a callback that receives the list of LevelUpData once it is loaded.
 */
using System;
using System.Collections.Generic;

public interface IPlayerLevelData
{
    void OnLevelDataLoaded(Action<List<LevelUpData>> action);
}
