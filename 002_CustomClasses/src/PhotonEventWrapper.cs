/*
 * Routes Photon events to listeners by event code, and relays reconnect and disconnect notices to
 * subscribers. Listeners are added per code, and all of them fire together when OnEvent receives
 * that code. Reconnected and Disconnected are called from outside and raise the matching events.
 * Destroy unregisters the wrapper from its client.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;
using System;

/// <summary>
/// Convenience wrapper class to monitor Photon event changes. Generally this class will be created for each listening object.
/// </summary>
class PhotonEventWrapper
{
    public bool IsConnected
    {
        get { return _client.IsConnectedAndReady; }
    }

    public event Action OnReconnectedAction;
    public event Action OnDisconnectedAction;

    protected PhotonClient _client;

    Dictionary<int, Action<EventData>> _eventListeners = new Dictionary<int, Action<EventData>>();

    public PhotonEventWrapper(PhotonClient client)
    {
        _client = client;
    }

    public void Destroy()
    {
        _client.RemoveEventWrapper(this);
    }

    public void AddEventListener(PhotonEventListener listener)
    {
        int eventCode = listener.EventCode;
		// The first listener for a code creates the entry, and later ones are chained onto the
		// same delegate, so adding the same listener twice makes it fire twice.
		if (!_eventListeners.ContainsKey(eventCode))
		{
			_eventListeners.Add(eventCode, listener.OnEvent);
			return;
		}
        _eventListeners[eventCode] += listener.OnEvent;
	}

    public void OnEvent(EventData eventData)
    {
        // Events whose code has no entry are ignored.
        if (_eventListeners.ContainsKey(eventData.Code))
        {
            _eventListeners[eventData.Code](eventData);
        }
    }

    public void Reconnected()
    {
        if (OnReconnectedAction != null)
        {
            OnReconnectedAction();
        }
    }

    public void Disconnected()
    {
        if (OnDisconnectedAction != null)
        {
            OnDisconnectedAction();
        }
    }
}
