/*
 * Keeps one multicast EventHandler per network event type and invokes it with a null sender on
 * dispatch; dispatching a type with no registered handler does nothing.
 */
using System;
using System.Collections.Generic;

internal sealed class EventManager 
{
	public void RegisterEvent(NetworkEvents.NetworkEvent type, EventHandler eventHandler)
	{
		if (_events.ContainsKey(type))
			_events[type] = (EventHandler)Delegate.Combine(_events[type], eventHandler);
		else
			_events.Add(type, eventHandler);
	}

	public void Dispatch(NetworkEvents.NetworkEvent type, EventArgs e)
	{
		EventHandler handler = null;
		if (_events.TryGetValue(type, out handler))
			handler(null, e);
	}

	public void Dispatch(NetworkEvents.NetworkEvent type)
	{
		Dispatch(type, EventArgs.Empty);
	}

    #region Private Members
    Dictionary<NetworkEvents.NetworkEvent, EventHandler> _events = new Dictionary<NetworkEvents.NetworkEvent, EventHandler>();
    #endregion
}
