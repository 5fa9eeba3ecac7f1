/*
 * Activates a level by name. SetLevelActive finds the scene's LevelSelectionServerBehaviour,
 * records the name, and switches on the first root object with that name. GetActiveLevel reports
 * the recorded name.
 */
using UnityEngine;

public class LevelSelectionServer
{
    private string _level = string.Empty;

    public string GetActiveLevel()
    {
        if (this._level.Length > 0)
        {
            return this._level;
        }
        return string.Empty;
    }

    public void SetLevelActive(string level)
    {
        LevelSelectionServerBehaviour levelSelectorBehaviour = Object.FindObjectOfType<LevelSelectionServerBehaviour>();
        // The name is stored before the search, so it is reported even when no root matches.
        this._level = level;
        for (int i = 0; i < levelSelectorBehaviour.levelRoots.Length; i++)
        {
            if (levelSelectorBehaviour.levelRoots[i].name == level)
            {
                levelSelectorBehaviour.levelRoots[i].SetActive(true);
                break;
            }
            else
            {
                continue;
            }
        }
    }
}
