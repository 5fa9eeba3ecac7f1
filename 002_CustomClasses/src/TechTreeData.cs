/*
 * Holds the tech tree layout loaded from a service, split into active and inactive nodes by cube
 * id. CreateLoadDataServiceRequest builds the request, and its answer is stored only once the cube
 * catalog is ready. Inactive nodes are then moved into their own map. Until then the getters find
 * nothing: the node lookups return null and the lists come back empty.
 */
using System.Collections.Generic;
using Svelto.IoC;
using Svelto.ServiceLayer;

sealed class TechTreeData : ITechTreeData
{
    [Inject(true)]
    public IServiceRequestFactory serviceFactory { private get; set; }

    [Inject(true)]
    public ICubeCatalog cubeCatalog { private get; set; }

    [Inject(true)]
    public SpecialItems specialItems { private get; set; }

    private Dictionary<CubeTypeID, TechTreeNode> _allTechTreeInactiveData;
    private Dictionary<CubeTypeID, TechTreeNode> _allTechTreeData;

    public TechTreeData()
    {
        _allTechTreeData = new Dictionary<CubeTypeID, TechTreeNode>();
        _allTechTreeInactiveData = new Dictionary<CubeTypeID, TechTreeNode>();
    }

    public IServiceRequest CreateLoadDataServiceRequest()
    {
        // A successful answer is routed to LoadTechTree and a failure to OnLoadFailed.
        return serviceFactory.Create<ILoadTechTreeLayoutRequest>()
            .SetAnswer(new ServiceAnswer<Dictionary<CubeTypeID, TechTreeNode>>(LoadTechTree, OnLoadFailed));
    }

    public TechTreeNode GetNode(CubeTypeID id)
    {
        if (_allTechTreeData.ContainsKey(id))
            return _allTechTreeData[id];
        return null;
    }

    public TechTreeNode GetInactiveNode(CubeTypeID id)
    {
        if (_allTechTreeInactiveData.ContainsKey(id))
            return _allTechTreeInactiveData[id];
        return null;
    }

    public List<TechTreeNode> GetAllNodes()
    {
        // Returns a copy of the values, so callers can change the list but not the stored map; the
        // nodes themselves are shared.
        return new List<TechTreeNode>(_allTechTreeData.Values);
    }

    public List<TechTreeNode> GetNodesInCategory(CubeCategory category)
    {
        var nodesInCategory = new List<TechTreeNode>();
        foreach (KeyValuePair<CubeTypeID, TechTreeNode> pair in _allTechTreeData)
        {
            CubeTypeData cubeTypeData = cubeCatalog.CubeTypeDataOf(pair.Key);
            // Ids the catalog does not know, such as special items, never match a category.
            if (cubeTypeData != null && cubeTypeData.cubeData.category == category)
                nodesInCategory.Add(_allTechTreeData[pair.Key]);
        }
        return nodesInCategory;
    }

    void LoadTechTree(Dictionary<CubeTypeID, TechTreeNode> dto)
    {
        cubeCatalog.RunWhenCubeCatalogReady(
            () =>
            {
                // The received dictionary is kept as is rather than copied, and its inactive nodes
                // are then removed from it.
                _allTechTreeData = dto;
                RemoveInactiveNodes();
            }
        );
    }

    void OnLoadFailed(ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }

    void RemoveInactiveNodes()
    {
        // A node is inactive when its catalog entry is not active, or, when it has no catalog
        // entry, when specialItems rejects its id. Ids are gathered first and moved afterwards,
        // because removing from a dictionary while enumerating it throws.
        _allTechTreeInactiveData = new Dictionary<CubeTypeID, TechTreeNode>();
        var inactiveNodeIds = new List<CubeTypeID>();
        foreach (TechTreeNode node in _allTechTreeData.Values)
        {
            var cubeTypeData = cubeCatalog.CubeTypeDataOf(node.id);
            if (cubeTypeData != null)
            {
                if (!cubeTypeData.active)
                    inactiveNodeIds.Add(node.id);
            }
            else
            {
                // Special Item
                if (!specialItems.IsItemValid(node.id.ID))
                    inactiveNodeIds.Add(node.id);
            }
        }

        foreach (CubeTypeID id in inactiveNodeIds)
        {
            _allTechTreeInactiveData.Add(id, _allTechTreeData[id]);
            _allTechTreeData.Remove(id);
        }
    }
}
