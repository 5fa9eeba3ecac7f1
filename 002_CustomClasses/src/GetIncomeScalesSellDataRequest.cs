using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Reads the depot sell scale from the income scales, which are loaded once and shared with
/// GetIncomeScalesPremiumDataRequest.
/// </summary>
internal sealed class GetIncomeScalesSellDataRequest : WebServicesStaticRequest, ILoadIncomeScalesSellDataRequest
{
    public GetIncomeScalesSellDataRequest() : base(StringCode.LOAD_INCOME_SCALES_SELL_DATA, 0) { }

    public IServiceRequest SetAnswer(IServiceAnswer<IncomeScalesSellDataResponse> answer)
    {
        _answer = answer;
        return this;
    }

    protected override byte OperationCode => (byte)ClientMasterOperations.GET_INCOME_SCALES;

    protected override OperationRequest BuildOpRequest()
    {
        OperationRequest request = new OperationRequest();
        request.Parameters = new Dictionary<byte, object>();
        request.OperationCode = OperationCode;
        return request;
    }

    public override void Execute()
    {
        if (CacheDTO.incomeScales == null)
            base.Execute();
        else
            Answer();
    }

    protected override void ProcessResponse(OperationResponse response)
    {
        CacheDTO.incomeScales = new Dictionary<string, Hashtable>((Dictionary<string, Hashtable>)response.Parameters[1]);
        Answer();
    }

    void Answer()
    {
        IncomeScalesSellDataResponse result = new IncomeScalesSellDataResponse();
        result.depotSellScale = Convert.ToSingle(CacheDTO.incomeScales["Depot"]["SellScale"]);
        CacheDTO.depotSellScale = result.depotSellScale;

        var answer = _answer as IServiceAnswer<IncomeScalesSellDataResponse>;
        if (answer != null && answer.succeed != null)
            answer.succeed(result);
    }
}
