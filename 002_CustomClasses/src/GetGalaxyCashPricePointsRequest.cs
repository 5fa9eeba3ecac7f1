using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Loads the galaxy cash price points once per session. Parameter 1 maps each entry point to its
/// price per currency code.
/// </summary>
internal sealed class GetGalaxyCashPricePointsRequest : WebServicesStaticRequest, ILoadGalaxyCashEntryPointRequest
{
    public GetGalaxyCashPricePointsRequest() : base(StringCode.LOAD_CASHPOINTS, 0) { }

    public IServiceRequest SetAnswer(IServiceAnswer<GalaxyCashEntryPointTable> answer)
    {
        _answer = answer;
        return this;
    }

    protected override byte OperationCode => (byte)ClientMasterOperations.GET_GALAXY_CASH_PRICE_POINTS;

    protected override OperationRequest BuildOpRequest()
    {
        OperationRequest request = new OperationRequest();
        request.Parameters = new Dictionary<byte, object>();
        request.OperationCode = OperationCode;
        return request;
    }

    public override void Execute()
    {
        if (CacheDTO.galaxyTable == null)
            base.Execute();
        else
            Answer();
    }

    protected override void ProcessResponse(OperationResponse response)
    {
        GalaxyCashEntryPointTable table = new GalaxyCashEntryPointTable();
        foreach (KeyValuePair<string, Hashtable> pair in (Dictionary<string, Hashtable>)response.Parameters[1])
        {
            var prices = new Dictionary<string, string>();
            foreach (object currency in pair.Value.Keys)
                prices[Convert.ToString(currency)] = Convert.ToString(pair.Value[currency]);

            table.table[pair.Key] = prices;
        }

        CacheDTO.galaxyTable = table;
        Answer();
    }

    void Answer()
    {
        var answer = _answer as IServiceAnswer<GalaxyCashEntryPointTable>;
        if (answer != null && answer.succeed != null)
            answer.succeed(new GalaxyCashEntryPointTable(CacheDTO.galaxyTable));
    }
}
