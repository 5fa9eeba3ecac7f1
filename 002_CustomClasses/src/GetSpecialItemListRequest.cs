using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;

/// <summary>
/// Loads the special item list once per session. Parameter 1 is keyed by item id as a hex string.
/// </summary>
internal sealed class GetSpecialItemListRequest : CachedWebServicesStaticRequest<Dictionary<uint, SpecialItemListData>>, ILoadSpecialItemListRequest
{
    public GetSpecialItemListRequest() : base(StringCode.LOAD_SPECIAL_ITEM_LIST) { }

    protected override byte OperationCode => (byte)WebServicesOperationCode.GetSpecialItemList;

    protected override bool isCached => CacheDTO.specialItemList != null;

    protected override void StoreInCache(Dictionary<string, Hashtable> data)
    {
        var items = new Dictionary<uint, SpecialItemListData>();
        foreach (KeyValuePair<string, Hashtable> pair in data)
            items.Add(Convert.ToUInt32(pair.Key, 16), new SpecialItemListData());

        CacheDTO.specialItemList = items;
    }

    protected override Dictionary<uint, SpecialItemListData> CachedResult()
    {
        return new Dictionary<uint, SpecialItemListData>(CacheDTO.specialItemList);
    }
}
