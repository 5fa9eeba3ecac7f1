using System;
using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;
using Svelto.Tasks;

/// <summary>
/// Loads the cube price catalogue once per session. The reply is a count, then id, soft cost, hard
/// cost, hidden and not-purchasable-with-galaxy-cash per cube.
/// </summary>
sealed class LoadCubeCatalogRequest : BaseService, ILoadCubeCatalogRequest
{
    Action<bool> _onComplete;

    public bool isDone { get; private set; }
    public float progress { get; private set; }

    public LoadCubeCatalogRequest() : base(StringCode.LOAD_CATALOG) { }

    public IServiceRequest SetAnswer(IServiceAnswer<LoadCubeCatalogResult> answer)
    {
        _answer = answer;
        return this;
    }

    public IAbstractTask OnComplete(Action<bool> action)
    {
        _onComplete += action;
        return this;
    }

    public override void Execute()
    {
        if (CacheDTO.catalog == null)
            base.Execute();
        else
            Answer();
    }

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

            catalog.Add((CubeTypeID)id, new Balance(softCost, hardCost, hidden, nonPurchasableWithGC, false));
        }

        CacheDTO.catalog = catalog;

        _onSuccessCallback = Answer;
    }

    void Answer()
    {
        var answer = _answer as IServiceAnswer<LoadCubeCatalogResult>;
        if (answer != null && answer.succeed != null)
            answer.succeed(new LoadCubeCatalogResult(new Dictionary<CubeTypeID, Balance>(CacheDTO.catalog)));

        isDone = true;
        progress = 1f;
        if (_onComplete != null)
            _onComplete(true);
    }
}
