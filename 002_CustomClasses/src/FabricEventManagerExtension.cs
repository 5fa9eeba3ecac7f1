/*
 * Lets callers post Fabric audio events by AudioFabricGameEvents value instead of by name. Each
 * overload resolves the name through AudioFabricEvent.Name and passes any action, parameter or
 * parent object through unchanged.
 */
using UnityEngine;
using Fabric;

static internal class FabricEventManagerExtension 
{
	static public void PostEvent(this Fabric.EventManager manager, AudioFabricGameEvents gameEvent, float pitch)
	{
		string eventName = AudioFabricEvent.Name(gameEvent);
		// The event is posted first, and then a SetParameter action sends the pitch to the same
		// event name.
		manager.PostEvent(eventName);
		manager.PostEvent(eventName, EventAction.SetParameter, pitch);
	}

	static public void PostEvent(this Fabric.EventManager manager, AudioFabricGameEvents gameEvent)
	{
		string eventName = AudioFabricEvent.Name(gameEvent);
		manager.PostEvent(eventName);
		// Without an explicit pitch, the parameter is set to 1.
		manager.PostEvent(eventName, EventAction.SetParameter, 1f);
	}

	static public void PostEvent(this Fabric.EventManager manager, AudioFabricGameEvents gameEvent, EventAction eventAction)
	{
		string eventName = AudioFabricEvent.Name(gameEvent);
		manager.PostEvent(eventName, eventAction);
	}

	static public void PostEvent(this Fabric.EventManager manager, AudioFabricGameEvents gameEvent, EventAction eventAction, object parameter)
	{
		string eventName = AudioFabricEvent.Name(gameEvent);
		manager.PostEvent(eventName, eventAction, parameter);
	}

	static public void PostEvent(this Fabric.EventManager manager, AudioFabricGameEvents gameEvent, EventAction eventAction, object parameter, GameObject parentGameObject)
	{
		string eventName = AudioFabricEvent.Name(gameEvent);
		manager.PostEvent(eventName, eventAction, parameter, parentGameObject);
	}
}
