// Stands in for the Unity engine API: game objects and their components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool m_Active = true;
		internal bool keptOnLoad;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Transform()) { }

		internal GameObject(string name, Transform transform)
		{
			this.name = name;
			transform.m_GameObject = this;
			this.transform = transform;
			components.Add(transform);
			EngineLoop.gameObjects.Add(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public Animation animation => GetComponent<Animation>();
		public bool activeSelf => m_Active;
		public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == m_Active)
				return;
			bool was = activeInHierarchy;
			m_Active = value;
			if (was && !activeInHierarchy)
				EngineLoop.Deactivate(this);
			else if (!was && activeInHierarchy)
				EngineLoop.Activate(this);
		}

		Transform ReplaceTransform(Transform replacement)
		{
			Transform old = transform;
			replacement.m_GameObject = this;
			replacement.localPosition = old.localPosition;
			replacement.localRotation = old.localRotation;
			replacement.localScale = old.localScale;
			replacement.SetParentSilently(old.parent);
			foreach (Transform child in old.children.ToArray())
				child.SetParentSilently(replacement);
			old.SetParentSilently(null);
			old.destroyed = true;
			components[components.IndexOf(old)] = replacement;
			transform = replacement;
			return replacement;
		}

		internal void SetActiveSilently(bool value) => m_Active = value;

		public bool CompareTag(string tag) => this.tag == tag;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(require.m_Type0) == null)
					AddComponent(require.m_Type0);
			if (typeof(Transform).IsAssignableFrom(componentType))
				return componentType.IsInstanceOfType(transform) ? transform : ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.m_GameObject = this;
			components.Add(component);
			if (component is Behaviour b && activeInHierarchy)
				EngineLoop.Awaken(b);
			return component;
		}

		public Component GetComponent(Type type) => transform.GetComponent(type);
		public T GetComponent<T>() => transform.GetComponent<T>();
		public T[] GetComponents<T>() => transform.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => transform.SendMessage(methodName, value, options);

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in EngineLoop.gameObjects.ToArray())
			{
				if (!go.activeInHierarchy || go.name != path[path.Length - 1])
					continue;
				if (path.Length == 1)
					return go;
				Transform t = go.transform;
				int i = path.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == path[i]; i--)
					t = t.parent;
				if (i < 0 && (!name.StartsWith("/") || t.parent == null))
					return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.gameObjects.FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray();
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
