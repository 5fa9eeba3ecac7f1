using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Loads the special item list once per session. Parameter 1 is keyed by item id as a hex string.
/// </summary>
internal sealed class GetSpecialItemListRequest : WebServicesStaticRequest, ILoadSpecialItemListRequest
{
    public GetSpecialItemListRequest() : base(StringCode.LOAD_SPECIAL_ITEM_LIST, 0) { }

    public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<uint, SpecialItemListData>> answer)
    {
        _answer = answer;
        return this;
    }

    protected override byte OperationCode => (byte)WebServicesOperationCode.GetSpecialItemList;

    protected override OperationRequest BuildOpRequest()
    {
        OperationRequest request = new OperationRequest();
        request.Parameters = new Dictionary<byte, object>();
        request.OperationCode = OperationCode;
        return request;
    }

    public override void Execute()
    {
        if (CacheDTO.specialItemList == null)
            base.Execute();
        else
            Answer();
    }

    protected override void ProcessResponse(OperationResponse response)
    {
        var items = new Dictionary<uint, SpecialItemListData>();
        foreach (KeyValuePair<string, Hashtable> pair in (Dictionary<string, Hashtable>)response.Parameters[1])
            items.Add(Convert.ToUInt32(pair.Key, 16), new SpecialItemListData());

        CacheDTO.specialItemList = items;
        Answer();
    }

    void Answer()
    {
        var answer = _answer as IServiceAnswer<Dictionary<uint, SpecialItemListData>>;
        if (answer != null && answer.succeed != null)
            answer.succeed(new Dictionary<uint, SpecialItemListData>(CacheDTO.specialItemList));
    }
}
