using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Loads the level table once per session. Parameter 1 maps each level number, as a decimal
/// string, to the points needed for the next level and the CPU granted; levels are put in numeric
/// order.
/// </summary>
internal sealed class GetPlayerLevelDataRequest : WebServicesStaticRequest, ILoadPlayerLevelDataRequest
{
    public GetPlayerLevelDataRequest() : base(StringCode.LOAD_PLAYERLEVELDATA, 0) { }

    public IServiceRequest SetAnswer(IServiceAnswer<List<LevelUpData>> answer)
    {
        _answer = answer;
        return this;
    }

    protected override byte OperationCode => (byte)ClientMasterOperations.GET_PLAYER_LEVEL_DATA;

    protected override OperationRequest BuildOpRequest()
    {
        OperationRequest request = new OperationRequest();
        request.Parameters = new Dictionary<byte, object>();
        request.OperationCode = OperationCode;
        return request;
    }

    public override void Execute()
    {
        if (CacheDTO.playerLevelData == null)
            base.Execute();
        else
            Answer();
    }

    protected override void ProcessResponse(OperationResponse response)
    {
        var levels = new SortedDictionary<int, LevelUpData>();
        foreach (KeyValuePair<string, Hashtable> pair in (Dictionary<string, Hashtable>)response.Parameters[1])
        {
            uint points = pair.Value.ContainsKey("PointsRequired") ? Convert.ToUInt32(pair.Value["PointsRequired"]) : 0;
            uint cpu = pair.Value.ContainsKey("CPU") ? Convert.ToUInt32(pair.Value["CPU"]) : 0;
            levels.Add(Convert.ToInt32(pair.Key), new LevelUpData(points, cpu));
        }

        CacheDTO.playerLevelData = new List<LevelUpData>(levels.Values);
        Answer();
    }

    void Answer()
    {
        var answer = _answer as IServiceAnswer<List<LevelUpData>>;
        if (answer != null && answer.succeed != null)
            answer.succeed(new List<LevelUpData>(CacheDTO.playerLevelData));
    }
}
