using UnityEngine;

/// <summary>
/// Brief: Holds information used in first game mode switch command
/// </summary>
internal class SwitchWorldDependency
{
    /// <summary>
    /// All four values are set only by the constructor and cannot change afterwards.
    /// </summary>
    public string planetToLoad { get; private set; }
    public bool isRanked { get; private set; }
    public GameModeType gameModeType { get; private set; }
    public uint gameTier { get; private set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="_planetToLoad"> - name of target planet</param>
    /// <param name="_isRanked"/>
    /// <param name="_gameModeType"/>
    /// <param name="_gameTier"/>
    public SwitchWorldDependency(string _planetToLoad,
                                 bool _isRanked, 
                                 GameModeType _gameModeType,
                                 uint _gameTier)
    {
        planetToLoad = _planetToLoad;
        isRanked = _isRanked;
        gameModeType = _gameModeType;
        gameTier = _gameTier;
    }

    /// <summary>
    /// Dissalowed constructor
    /// </summary>
    private SwitchWorldDependency() { }
}
