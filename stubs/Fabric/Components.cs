// Stand-in for Fabric's audio components (Component, GroupComponent, AudioComponent, EventListener, FabricManager): settings held, nothing plays.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
	public class Component : MonoBehaviour
	{
		public float Volume = 1f;
		public int Priority;
		public bool OverrideParentVolume;

		Component _parentComponent;

		public void Initialise(Component parentComponent, bool isComponentInstance)
		{
			_parentComponent = parentComponent;
		}
	}

	public class GroupComponent : Component
	{
		readonly List<Component> _components = new List<Component>();

		public void AddComponent(Component component)
		{
			_components.Add(component);
		}
	}

	public class AudioComponent : Component
	{
		public AudioClip AudioClip;
		public bool Override2DProperties;
		public float PanLevel;
		public float Delay;
	}

	public class EventListener : MonoBehaviour
	{
		public string _eventName;
	}

	public class FabricManager : MonoBehaviour
	{
		public static FabricManager Instance { get; private set; }

		void Awake()
		{
			Instance = this;
		}
	}
}
