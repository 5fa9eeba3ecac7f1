/*
 * Subclasses parse an event in ParseData and pass the typed result to Invoke, which logs and then
 * calls the constructor's callback.
 */
using ExitGames.Client.Photon;
using System;
using UnityEngine;

abstract class PhotonEventListenerBase<T> : PhotonEventListenerBase
{
    Action<T> _onEvent;

    public PhotonEventListenerBase(Action<T> listener)
    {
        _onEvent = listener;
    }

    protected void Invoke(T data)
    {
		Utility.Console.Log("PhotonEventListenerBase.Invoke");
        _onEvent(data);
    }
}
