using System.Collections.Generic;
using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Loads the special item list once per session. The reply is a count, then one item id per item.
/// </summary>
sealed class LoadSpecialItemListRequest : CachedRequest<Dictionary<uint, SpecialItemListData>>, ILoadSpecialItemListRequest
{
    public LoadSpecialItemListRequest() : base(StringCode.LOAD_SPECIAL_ITEM_LIST) { }

    protected override bool isCached => CacheDTO.specialItemList != null;

    protected override Message SetupMessage()
    {
        return Message.Create("LoadSpecialItemList");
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var items = new Dictionary<uint, SpecialItemListData>(count);
        for (int i = 0; i < count; i++)
            items.Add(mex.GetUInt(index++), new SpecialItemListData());

        CacheDTO.specialItemList = items;

        _onSuccessCallback = Answer;
    }

    protected override Dictionary<uint, SpecialItemListData> CachedResult()
    {
        return new Dictionary<uint, SpecialItemListData>(CacheDTO.specialItemList);
    }
}
