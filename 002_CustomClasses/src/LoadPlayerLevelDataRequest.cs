using System.Collections.Generic;
using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Loads the level table once per session. The reply is a count, then the points needed for the
/// next level and the CPU granted, per level from the first.
/// </summary>
sealed class LoadPlayerLevelDataRequest : CachedRequest<List<LevelUpData>>, ILoadPlayerLevelDataRequest
{
    public LoadPlayerLevelDataRequest() : base(StringCode.LOAD_PLAYERLEVELDATA) { }

    protected override bool isCached => CacheDTO.playerLevelData != null;

    protected override Message SetupMessage()
    {
        return Message.Create("LoadPlayerLevelData");
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var levels = new List<LevelUpData>(count);
        for (int i = 0; i < count; i++)
            levels.Add(new LevelUpData(mex.GetUInt(index++), mex.GetUInt(index++)));

        CacheDTO.playerLevelData = levels;

        _onSuccessCallback = Answer;
    }

    protected override List<LevelUpData> CachedResult()
    {
        return new List<LevelUpData>(CacheDTO.playerLevelData);
    }
}
