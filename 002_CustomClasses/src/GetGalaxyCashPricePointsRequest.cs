using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Loads the galaxy cash price points once per session. Parameter 1 maps each entry point to its
/// price per currency code.
/// </summary>
internal sealed class GetGalaxyCashPricePointsRequest : CachedWebServicesStaticRequest<GalaxyCashEntryPointTable>, ILoadGalaxyCashEntryPointRequest
{
    public GetGalaxyCashPricePointsRequest() : base(StringCode.LOAD_CASHPOINTS) { }

    protected override byte OperationCode => (byte)ClientMasterOperations.GET_GALAXY_CASH_PRICE_POINTS;

    protected override bool isCached => CacheDTO.galaxyTable != null;

    protected override void StoreInCache(Dictionary<string, Hashtable> data)
    {
        GalaxyCashEntryPointTable table = new GalaxyCashEntryPointTable();
        foreach (KeyValuePair<string, Hashtable> pair in data)
        {
            var prices = new Dictionary<string, string>();
            foreach (object currency in pair.Value.Keys)
                prices[Convert.ToString(currency)] = Convert.ToString(pair.Value[currency]);

            table.table[pair.Key] = prices;
        }

        CacheDTO.galaxyTable = table;
    }

    protected override GalaxyCashEntryPointTable CachedResult()
    {
        return new GalaxyCashEntryPointTable(CacheDTO.galaxyTable);
    }
}
