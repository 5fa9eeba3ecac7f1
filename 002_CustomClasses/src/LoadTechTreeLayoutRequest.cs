using System.Collections.Generic;
using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Loads the tech tree once per session. The reply is a count, then id, tech point cost, x, y,
/// tech point tier and minimum player level per node; a node at (0,0) is a default node.
/// </summary>
sealed class LoadTechTreeLayoutRequest : CachedLoadRequest<Dictionary<CubeTypeID, TechTreeNode>>, ILoadTechTreeLayoutRequest
{
    public LoadTechTreeLayoutRequest() : base(StringCode.LOAD_TECHTREE) { }

    protected override bool isCached => CacheDTO.techTree != null;

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.RetrieveTechTreeLayout);
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var techTree = new Dictionary<CubeTypeID, TechTreeNode>(count);
        var grid = new Dictionary<Int3, TechTreeNode>();
        for (int i = 0; i < count; i++)
        {
            TechTreeNode node = new TechTreeNode();
            node.id = (CubeTypeID)mex.GetUInt(index++);
            node.tpCost = mex.GetUInt(index++);
            int x = mex.GetInt(index++);
            int y = mex.GetInt(index++);
            node.techPointsTier = mex.GetUInt(index++);
            node.minPlayerLevel = mex.GetUInt(index++);

            node.isDefault = x == 0 && y == 0;
            if (!node.isDefault)
            {
                node.gridLoc = new Int3(x, y, 0);
                if (grid.ContainsKey(node.gridLoc))
                    throw new TechTreeLayoutException("Duplicate entries " + node.id + " and " + grid[node.gridLoc].id + " in the Tech Tree layout at " + x + " " + y);
                grid.Add(node.gridLoc, node);
            }

            techTree.Add(node.id, node);
        }

        CacheDTO.techTree = techTree;

        _onSuccessCallback = Answer;
    }

    protected override Dictionary<CubeTypeID, TechTreeNode> CachedResult()
    {
        return new Dictionary<CubeTypeID, TechTreeNode>(CacheDTO.techTree);
    }
}
