// Stand-in for Fabric's EventManager: takes the game's audio events; playing them is a no-op.
using UnityEngine;

namespace Fabric
{
	public enum EventAction
	{
		PlaySound,
		StopSound,
		SetVolume,
		SetPitch,
		SetParameter,
		SetSwitch,
		MixerPushState,
		MixerPopState
	}

	public class InitialiseParameter<T>
	{
		public T Value;
	}

	public class InitialiseParameters
	{
		public InitialiseParameter<float> _volume;
	}

	public class EventManager : MonoBehaviour
	{
		static EventManager _instance;

		// The scene normally holds one; a script that posts before any exists gets a fresh one.
		public static EventManager Instance
		{
			get
			{
				if (_instance == null)
					new GameObject("EventManager").AddComponent<EventManager>();
				return _instance;
			}
		}

		void Awake()
		{
			_instance = this;
		}

		public bool PostEvent(string eventName) { return PostEvent(eventName, EventAction.PlaySound, null, null); }
		public bool PostEvent(string eventName, EventAction eventAction) { return PostEvent(eventName, eventAction, null, null); }
		public bool PostEvent(string eventName, EventAction eventAction, GameObject parentGameObject) { return PostEvent(eventName, eventAction, null, parentGameObject); }
		public bool PostEvent(string eventName, EventAction eventAction, object parameter) { return PostEvent(eventName, eventAction, parameter, null); }
		public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject, InitialiseParameters initialiseParameters) { return PostEvent(eventName, eventAction, parameter, parentGameObject); }

		public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
		{
			return true;
		}

		public void SetParameter(string eventName, string parameterName, float value, GameObject parentGameObject)
		{
		}

		public bool RegisterListener(Component component, string eventName)
		{
			return true;
		}

		public void AddEventNames(string[] eventNames)
		{
		}
	}
}
