using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Answers the robot shop list, from the cache once loaded. The reply is a count, then fifteen
/// fields per item in RobotShopItem's constructor order.
/// </summary>
sealed class LoadRobotShopItemListRequest : BaseService, ILoadRobotShopItemListRequest
{
    public LoadRobotShopItemListRequest() : base(StringCode.ROBOTSHOP_LOADITEMLIST) { }

    public IServiceRequest SetAnswer(IServiceAnswer<LoadRobotShopItemListRequestResponse> answer)
    {
        _answer = answer;
        return this;
    }

    public override void Execute()
    {
        if (CacheDTO.robotShopItemList.Count == 0)
            base.Execute();
        else
            Answer();
    }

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

    void Answer()
    {
        var answer = _answer as IServiceAnswer<LoadRobotShopItemListRequestResponse>;
        if (answer != null && answer.succeed != null)
        {
            var response = new LoadRobotShopItemListRequestResponse();
            response.robotShipItemList = new List<RobotShopItem>(CacheDTO.robotShopItemList);
            answer.succeed(response);
        }
    }
}
