using UnityEngine;

namespace Svelto.Communication.SignalChain
{
  /// <summary>
  /// Climbs from a transform to the nearest object (itself included) holding a T, and signals
  /// the chain headed there. Nothing is sent when no such object is found.
  /// </summary>
  public class BubbleSignal<T> where T : class
  {
    readonly Transform _origin;

    public BubbleSignal(Transform origin)
    {
      _origin = origin;
    }

    /// <summary>
    /// To the T's object and its direct children.
    /// </summary>
    public void Dispatch<M>(M message)
    {
      var target = FindTarget();
      if (target != null)
        new SignalChain(target).Broadcast(message);
    }

    /// <summary>
    /// To everything below the T's object.
    /// </summary>
    public void DeepDispatch<M>(M message)
    {
      var target = FindTarget();
      if (target != null)
        new SignalChain(target).DeepBroadcast(message);
    }

    /// <summary>
    /// To the T alone, when it is a listener.
    /// </summary>
    public void TargetedDispatch<M>(M message)
    {
      var target = FindTarget();
      var listener = target != null ? target.GetComponent<T>() as IChainListener : null;
      if (listener != null)
        listener.Listen(message);
    }

    Transform FindTarget()
    {
      for (var t = _origin; t != null; t = t.parent)
        if (t.GetComponent<T>() != null)
          return t;

      return null;
    }
  }
}
