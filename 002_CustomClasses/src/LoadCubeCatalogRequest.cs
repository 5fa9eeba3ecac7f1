using System.Collections.Generic;
using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Loads the cube price catalogue once per session. The reply is a count, then id, soft cost, hard
/// cost, hidden and not-purchasable-with-galaxy-cash per cube; every cube can be sold.
/// </summary>
sealed class LoadCubeCatalogRequest : CachedLoadRequest<LoadCubeCatalogResult>, ILoadCubeCatalogRequest
{
    public LoadCubeCatalogRequest() : base(StringCode.LOAD_CATALOG) { }

    protected override bool isCached => CacheDTO.catalog != null;

    protected override Message SetupMessage()
    {
        return Message.Create("LoadCubeCatalog");
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var catalog = new Dictionary<CubeTypeID, Balance>(count);
        for (int i = 0; i < count; i++)
        {
            uint id = mex.GetUInt(index++);
            uint softCost = mex.GetUInt(index++);
            uint hardCost = mex.GetUInt(index++);
            bool hidden = mex.GetBoolean(index++);
            bool nonPurchasableWithGC = mex.GetBoolean(index++);

            catalog.Add((CubeTypeID)id, new Balance(softCost, hardCost, hidden, nonPurchasableWithGC, true));
        }

        CacheDTO.catalog = catalog;

        _onSuccessCallback = Answer;
    }

    protected override LoadCubeCatalogResult CachedResult()
    {
        return new LoadCubeCatalogResult(new Dictionary<CubeTypeID, Balance>(CacheDTO.catalog));
    }
}
