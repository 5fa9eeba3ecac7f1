using System;
using UnityEngine;

namespace Svelto.Communication.SignalChain
{
  /// <summary>
  /// Sends a message to the IChainListeners below a root transform. A listener that throws
  /// stops the message, and the failure comes out as a SignalChainException.
  /// </summary>
  public class SignalChain
  {
    readonly Transform _root;

    public SignalChain(Transform root)
    {
      _root = root;
    }

    /// <summary>
    /// Only the listeners on the root's own object.
    /// </summary>
    public void Send<T>(T message)
    {
      Notify(_root.GetComponents<IChainListener>(), message);
    }

    /// <summary>
    /// The listeners on the root and on its direct children, inactive children included when
    /// asked.
    /// </summary>
    public void Broadcast<T>(T message, bool includeInactive)
    {
      Notify(_root.GetComponents<IChainListener>(), message);

      foreach (Transform child in _root)
        if (includeInactive || child.gameObject.activeInHierarchy)
          Notify(child.GetComponents<IChainListener>(), message);
    }

    public void Broadcast<T>(T message)
    {
      Broadcast(message, false);
    }

    /// <summary>
    /// The active listeners on the root and everywhere below it.
    /// </summary>
    public void DeepBroadcast<T>(T message)
    {
      Notify(_root.GetComponentsInChildren<IChainListener>(), message);
    }

    static void Notify<T>(IChainListener[] listeners, T message)
    {
      foreach (var listener in listeners)
      {
        try
        {
          listener.Listen(message);
        }
        catch (Exception e)
        {
          throw new SignalChainException(string.Format("{0} failed on message {1}", listener.GetType(), message), e);
        }
      }
    }
  }
}
