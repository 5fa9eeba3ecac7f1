// Stands in for the Unity engine API: game objects and their components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool m_Active = true;
		internal bool keptOnLoad;
		// A blank placeholder (an object whose prefab or art is missing) holds whatever script its users look for; a blank asset and a blank's
		// references have a rect transform, as UI objects do.
		internal bool placeholder;

		// A missing prefab: a blank placeholder outside the scene.
		internal static GameObject BlankPrefab(string name)
		{
			GameObject prefab = new GameObject(name, new RectTransform()) { placeholder = true };
			EngineLoop.gameObjects.Remove(prefab);
			return prefab;
		}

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
			// A prefab's scripts (outside the scene) wake in their copies only.
			if (component is Behaviour b && activeInHierarchy && EngineLoop.gameObjects.Contains(transform.root.gameObject))
				EngineLoop.Awaken(b);
			return component;
		}

		public Component GetComponent(Type type) => transform.GetComponent(type);

		static int standInDepth;

		// Told of each script stood in (the player hands it to the scene's root, as the root is handed the scripts an object holds).
		internal static Action<Component> stoodIn;

		// The script a placeholder is asked for: added blank, its scene references blank placeholders too.
		internal Component StandIn(Type type)
		{
			if (!placeholder || type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type))
				return null;
			bool active = m_Active;
			m_Active = false;
			Component component = AddComponent(type);
			standInDepth++;
			try
			{
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && f.GetValue(component) == null)
							f.SetValue(component, BlankReference(f));
			}
			finally
			{
				standInDepth--;
			}
			m_Active = active;
			if (component is Behaviour b && activeInHierarchy && EngineLoop.gameObjects.Contains(transform.root.gameObject))
				EngineLoop.Awaken(b);
			stoodIn?.Invoke(component);
			return component;
		}

		object BlankReference(FieldInfo f)
		{
			Type t = f.FieldType;
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			// A list, and a serializable class, is never empty in a scene or prefab.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)
				|| t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(t);
			if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || standInDepth > 3))
				return null;
			bool inScene = EngineLoop.gameObjects.Contains(transform.root.gameObject);
			GameObject child = new GameObject(f.Name, new RectTransform()) { placeholder = true };
			child.transform.SetParentSilently(transform);
			if (!inScene)
				EngineLoop.gameObjects.Remove(child);
			if (t == typeof(GameObject))
				return child;
			return typeof(Transform).IsAssignableFrom(t) ? child.transform : child.StandIn(t);
		}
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
