/*
 * A graph node that passes its neighbours, typed T, to a caller-supplied callback.
 */
using System;

public interface IGraphNode<T>
{
    void VisitNeighbours(Action<T> onVisiting);
}
