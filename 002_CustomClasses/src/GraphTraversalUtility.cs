/*
 * Walks a graph breadth-first from a root, reporting each reachable node once in queue order. Each
 * newly discovered neighbour is also reported together with the node that found it. For example,
 * with A linking to B and C, and B linking to C, this yields (A,B) and (A,C) but no (B,C).
 */
using System;
using System.Collections.Generic;

public sealed class GraphTraversalUtility
{
    public static void Traverse<NodeType>(NodeType root, Action<NodeType> OnNodeProcessed, Action<NodeType, NodeType> OnNeighbourProcessed)
        where NodeType : IGraphNode<NodeType>
    {
        Queue<NodeType> worklist = new Queue<NodeType>();

        // to simulate implicit graph, aka visited hash map
        Dictionary<NodeType, bool> visited = new Dictionary<NodeType, bool>();

        worklist.Enqueue(root);
        // Marking the root before the loop stops a cycle leading back to it from enqueuing it
        // again.
        visited.Add(root, false);

        while (worklist.Count > 0)
        {
            NodeType currentNode = worklist.Dequeue();
            OnNodeProcessed(currentNode);

            currentNode.VisitNeighbours((neighbour) =>
            {
                if (!visited.ContainsKey(neighbour))
                {
                    visited.Add(neighbour, false);
                    OnNeighbourProcessed(currentNode, neighbour);
                    worklist.Enqueue(neighbour);
                }
            });
        }
    }
}
