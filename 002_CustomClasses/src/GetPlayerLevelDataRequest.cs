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
internal sealed class GetPlayerLevelDataRequest : CachedWebServicesStaticRequest<List<LevelUpData>>, ILoadPlayerLevelDataRequest
{
    public GetPlayerLevelDataRequest() : base(StringCode.LOAD_PLAYERLEVELDATA) { }

    protected override byte OperationCode => (byte)ClientMasterOperations.GET_PLAYER_LEVEL_DATA;

    protected override bool isCached => CacheDTO.playerLevelData != null;

    protected override void StoreInCache(Dictionary<string, Hashtable> data)
    {
        var levels = new SortedDictionary<int, LevelUpData>();
        foreach (KeyValuePair<string, Hashtable> pair in data)
        {
            uint points = pair.Value.ContainsKey("PointsRequired") ? Convert.ToUInt32(pair.Value["PointsRequired"]) : 0;
            uint cpu = pair.Value.ContainsKey("CPU") ? Convert.ToUInt32(pair.Value["CPU"]) : 0;
            levels.Add(Convert.ToInt32(pair.Key), new LevelUpData(points, cpu));
        }

        CacheDTO.playerLevelData = new List<LevelUpData>(levels.Values);
    }

    protected override List<LevelUpData> CachedResult()
    {
        return new List<LevelUpData>(CacheDTO.playerLevelData);
    }
}
