using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Reads the premium bonus factors from the income scales, which are loaded once and shared with
/// GetIncomeScalesSellDataRequest.
/// </summary>
internal sealed class GetIncomeScalesPremiumDataRequest : WebServicesStaticRequest, ILoadIncomeScalesPremiumFactorRequest
{
    public GetIncomeScalesPremiumDataRequest() : base(StringCode.LOAD_INCOME_SCALES_PREMIUM_FACTOR, 0) { }

    public IServiceRequest SetAnswer(IServiceAnswer<IncomeScalesPremiumFactorResponse> answer)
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
        Hashtable premium = CacheDTO.incomeScales["Premium"];

        IncomeScalesPremiumFactorResponse result = new IncomeScalesPremiumFactorResponse();
        result.bonusPercPremium = Convert.ToInt32(premium["BonusPerc"]);
        result.bonusPercBonusOtherPlayers = Convert.ToInt32(premium["BonusPercOtherPlayers"]);
        result.limitForNonPremiumPlayers = Convert.ToInt32(premium["LimitForNonPremiumPlayers"]);

        if (CacheDTO.premiumData == null)
            CacheDTO.premiumData = new PremiumData();
        CacheDTO.premiumData.premiumPercBonus = result.bonusPercPremium;
        CacheDTO.premiumData.premiumPercBonusOtherPlayers = result.bonusPercBonusOtherPlayers;
        CacheDTO.premiumData.limitForNonPremiumPlayers = result.limitForNonPremiumPlayers;

        var answer = _answer as IServiceAnswer<IncomeScalesPremiumFactorResponse>;
        if (answer != null && answer.succeed != null)
            answer.succeed(result);
    }
}
