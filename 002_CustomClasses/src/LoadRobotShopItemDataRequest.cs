using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;
using Services.Web.Internal;

sealed class LoadRobotShopItemDataRequest : BaseService, ILoadRobotShopItemDataRequest
{
    uint _itemIndex;

    public LoadRobotShopItemDataRequest() : base(StringCode.ROBOTSHOP_LOADITEMDATA) { }

    public void Inject(uint dependency)
    {
        _itemIndex = dependency;
    }

    public IServiceRequest SetAnswer(IServiceAnswer<LoadRobotShopItemDataRequestResponse> answer)
    {
        _answer = answer;
        return this;
    }

    public override void Execute()
    {
        byte[] robotData;
        if (CacheDTO.robotShopItems.TryGetValue(_itemIndex, out robotData))
        {
            var response = new LoadRobotShopItemDataRequestResponse();
            response.robotData = robotData;

            var answer = _answer as IServiceAnswer<LoadRobotShopItemDataRequestResponse>;
            if (answer != null && answer.succeed != null)
                answer.succeed(response);
        }
        else
            base.Execute();
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.RetrieveRobotShopItemContent);
        mex.Add(_itemIndex);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        byte[] robotData = mex.GetByteArray(0);
        CacheDTO.robotShopItems[_itemIndex] = robotData;

        var response = new LoadRobotShopItemDataRequestResponse();
        response.robotData = robotData;

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<LoadRobotShopItemDataRequestResponse>;
            if (answer != null && answer.succeed != null)
                answer.succeed(response);
        };
    }
}
