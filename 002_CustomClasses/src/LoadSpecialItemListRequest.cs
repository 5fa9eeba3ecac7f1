using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Loads the special item list once per session. The reply is a count, then one item id per item.
/// </summary>
sealed class LoadSpecialItemListRequest : BaseService, ILoadSpecialItemListRequest
{
    public LoadSpecialItemListRequest() : base(StringCode.LOAD_SPECIAL_ITEM_LIST) { }

    public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<uint, SpecialItemListData>> answer)
    {
        _answer = answer;
        return this;
    }

    public override void Execute()
    {
        if (CacheDTO.specialItemList == null)
            base.Execute();
        else
            Answer();
    }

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

    void Answer()
    {
        var answer = _answer as IServiceAnswer<Dictionary<uint, SpecialItemListData>>;
        if (answer != null && answer.succeed != null)
            answer.succeed(new Dictionary<uint, SpecialItemListData>(CacheDTO.specialItemList));
    }
}
