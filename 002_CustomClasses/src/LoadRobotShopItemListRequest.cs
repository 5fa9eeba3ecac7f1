using System.Collections.Generic;
using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Answers the robot shop list, from the cache once loaded. The reply is a count, then fifteen
/// fields per item in RobotShopItem's constructor order.
/// </summary>
sealed class LoadRobotShopItemListRequest : CachedRequest<LoadRobotShopItemListRequestResponse>, ILoadRobotShopItemListRequest
{
    public LoadRobotShopItemListRequest() : base(StringCode.ROBOTSHOP_LOADITEMLIST) { }

    protected override bool isCached => CacheDTO.robotShopItemList.Count != 0;

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.RetrieveRobotShopList);
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        List<RobotShopItem> items = new List<RobotShopItem>(count);
        for (int i = 0; i < count; i++)
        {
            items.Add(new RobotShopItem(mex.GetUInt(index++),
                                        mex.GetUInt(index++),
                                        mex.GetBoolean(index++),
                                        mex.GetString(index++),
                                        mex.GetString(index++),
                                        mex.GetString(index++),
                                        mex.GetUInt(index++),
                                        mex.GetUInt(index++),
                                        mex.GetString(index++),
                                        mex.GetString(index++),
                                        mex.GetString(index++),
                                        mex.GetString(index++),
                                        mex.GetString(index++),
                                        mex.GetString(index++),
                                        mex.GetBoolean(index++)));
        }

        CacheDTO.robotShopItemList = items;

        _onSuccessCallback = Answer;
    }

    protected override LoadRobotShopItemListRequestResponse CachedResult()
    {
        var response = new LoadRobotShopItemListRequestResponse();
        response.robotShipItemList = new List<RobotShopItem>(CacheDTO.robotShopItemList);
        return response;
    }
}
