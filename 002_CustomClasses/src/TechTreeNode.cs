/*
 * Plain data for one tech tree node; the trade presenter reads tpCost and techPointsTier to decide
 * how the node can be unlocked.
 */
using System.Collections.Generic;

sealed class TechTreeNode
{
    public CubeTypeID id;
    public uint tpCost;
    public uint techPointsTier;
    public Int3 gridLoc;
    public float readyTime;
    public bool isDefault;
    public uint minPlayerLevel;

    public List<TechTreeNode> adjacentNodes = new List<TechTreeNode>();
}
