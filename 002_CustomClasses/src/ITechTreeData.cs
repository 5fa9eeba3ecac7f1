/*
 * Creates the service request that loads tech tree nodes, then returns them all, filtered by
 * category, or singly by CubeTypeID, with a separate lookup for inactive nodes.
 */
using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ITechTreeData
{
    IServiceRequest CreateLoadDataServiceRequest();
    List<TechTreeNode> GetAllNodes();
    List<TechTreeNode> GetNodesInCategory(CubeCategory category);
    TechTreeNode GetNode(CubeTypeID id);
    TechTreeNode GetInactiveNode(CubeTypeID id);
}
