using System;
using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;
using Svelto.Tasks;

/// <summary>
/// Loads the per-tier limits once per session. The reply is a count, then max robot ranking, max
/// CPU, required CPU, display name and fusion shield HPS per tier, lowest tier first.
/// </summary>
sealed class LoadTierDataRequest : BaseService, ILoadTierDataRequest
{
    Action<bool> _onComplete;

    public bool isDone { get; private set; }
    public float progress { get; private set; }

    public LoadTierDataRequest() : base(StringCode.LOAD_TIER_DATA) { }

    public IServiceRequest SetAnswer(IServiceAnswer<LoadTierDataResponse> answer)
    {
        _answer = answer;
        return this;
    }

    public IAbstractTask OnComplete(Action<bool> action)
    {
        _onComplete += action;
        return this;
    }

    public override void Execute()
    {
        if (CacheDTO.tierDataRating == null)
            base.Execute();
        else
            Answer();
    }

    protected override Message SetupMessage()
    {
        return Message.Create("LoadTierData");
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var rating = new List<float>(count);
        var cpu = new List<uint>(count);
        var minCPU = new List<uint>(count);
        var pretty = new List<string>(count);
        var fusionShieldHPS = new List<uint>(count);
        for (int i = 0; i < count; i++)
        {
            rating.Add(mex.GetFloat(index++));
            cpu.Add(mex.GetUInt(index++));
            minCPU.Add(mex.GetUInt(index++));
            pretty.Add(mex.GetString(index++));
            fusionShieldHPS.Add(mex.GetUInt(index++));
        }

        CacheDTO.tierDataCPU = cpu;
        CacheDTO.tierDataMinCPU = minCPU;
        CacheDTO.tierDataPretty = pretty;
        CacheDTO.tierDataFusionShieldHPS = fusionShieldHPS;
        CacheDTO.tierDataRating = rating;

        _onSuccessCallback = Answer;
    }

    void Answer()
    {
        var answer = _answer as IServiceAnswer<LoadTierDataResponse>;
        if (answer != null && answer.succeed != null)
        {
            answer.succeed(new LoadTierDataResponse(CacheDTO.tierDataRating, CacheDTO.tierDataCPU, CacheDTO.tierDataMinCPU,
                                                    CacheDTO.tierDataPretty, CacheDTO.tierDataFusionShieldHPS));
        }

        isDone = true;
        progress = 1f;
        if (_onComplete != null)
            _onComplete(true);
    }
}
