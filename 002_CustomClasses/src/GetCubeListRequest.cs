using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Loads the cube list through the web services operation once per session. Parameter 1 maps each
/// cube id, as a hex string, to its stats; a missing stat takes its default.
/// </summary>
internal sealed class GetCubeListRequest : CachedWebServicesStaticRequest<Dictionary<CubeTypeID, CubeListData>>, ILoadCubeListRequest
{
    public GetCubeListRequest() : base(StringCode.LOAD_CUBE_LIST) { }

    protected override byte OperationCode => (byte)ClientMasterOperations.GET_CUBE_LIST;

    protected override bool isCached => CacheDTO.cubeList != null;

    protected override void StoreInCache(Dictionary<string, Hashtable> data)
    {
        var cubeList = new Dictionary<CubeTypeID, CubeListData>();
        foreach (KeyValuePair<string, Hashtable> pair in data)
        {
            Hashtable v = pair.Value;
            cubeList.Add((CubeTypeID)Convert.ToUInt32(pair.Key, 16),
                         new CubeListData(Convert.ToDouble(Get(v, "robotRating", 0)),
                                          Convert.ToUInt32(Get(v, "cpuRating", 0)),
                                          Convert.ToSingle(Get(v, "cpuMultiplier", 1)),
                                          Convert.ToSingle(Get(v, "destroyAward", 0)),
                                          Convert.ToInt32(Get(v, "health", 0)),
                                          Convert.ToInt32(Get(v, "shields", 0)),
                                          (WeaponCategory)Convert.ToInt32(Get(v, "weaponCategory", 0)),
                                          Convert.ToUInt32(Get(v, "placementFaces", 63)),
                                          Convert.ToBoolean(Get(v, "alwaysUnlocked", false)),
                                          Convert.ToBoolean(Get(v, "secondaryWeapon", false)),
                                          Convert.ToBoolean(Get(v, "isPilotSeat", false)),
                                          Convert.ToBoolean(Get(v, "isMegabot", false)),
                                          Convert.ToBoolean(Get(v, "isMegaIncompatible", false)),
                                          Convert.ToUInt32(Get(v, "unlockingCube", 0)),
                                          Convert.ToSingle(Get(v, "healRate", 0)),
                                          Convert.ToSingle(Get(v, "resistivity", 0)),
                                          Convert.ToSingle(Get(v, "barrierProtection", 0)),
                                          Convert.ToBoolean(Get(v, "protoniumCube", false)),
                                          Convert.ToSingle(Get(v, "mass", 0)),
                                          null,
                                          v.ContainsKey("description") ? Convert.ToString(v["description"]) : null));
        }

        CacheDTO.cubeList = cubeList;
    }

    static object Get(Hashtable values, string key, object fallback)
    {
        return values.ContainsKey(key) ? values[key] : fallback;
    }

    protected override Dictionary<CubeTypeID, CubeListData> CachedResult()
    {
        return CacheDTO.cubeList;
    }
}
