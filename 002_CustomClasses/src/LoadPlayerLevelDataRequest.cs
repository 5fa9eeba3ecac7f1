using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Loads the level table once per session. The reply is a count, then the points needed for the
/// next level and the CPU granted, per level from the first.
/// </summary>
sealed class LoadPlayerLevelDataRequest : BaseService, ILoadPlayerLevelDataRequest
{
    public LoadPlayerLevelDataRequest() : base(StringCode.LOAD_PLAYERLEVELDATA) { }

    public IServiceRequest SetAnswer(IServiceAnswer<List<LevelUpData>> answer)
    {
        _answer = answer;
        return this;
    }

    public override void Execute()
    {
        if (CacheDTO.playerLevelData == null)
            base.Execute();
        else
            Answer();
    }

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

    void Answer()
    {
        var answer = _answer as IServiceAnswer<List<LevelUpData>>;
        if (answer != null && answer.succeed != null)
            answer.succeed(new List<LevelUpData>(CacheDTO.playerLevelData));
    }
}
