// Stands in for the Unity engine API: the base of engine objects, their cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;

		int m_InstanceId = Interlocked.Increment(ref nextInstanceId);
		string m_Name = string.Empty;
		internal bool destroyed;

		public string name
		{
			get { return this is Component c && c.gameObject is GameObject go ? go.name : m_Name; }
			set { if (this is Component c && c.gameObject is GameObject go) go.name = value; else m_Name = value; }
		}

		public int GetInstanceID() => m_InstanceId;

		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => m_InstanceId;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

		public static implicit operator bool(Object exists) => (object)exists != null && !exists.destroyed;

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = !x, yNull = !y;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (obj)
				EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) => DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.keptOnLoad = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineLoop.gameObjects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour b)
						EngineLoop.Disable(b);
				foreach (Component c in go.components.ToArray())
					if (!(c is Transform))
						DestroyNow(c);
				go.transform.SetParentSilently(null);
				go.transform.destroyed = true;
				EngineLoop.gameObjects.Remove(go);
			}
			else if (obj is Component component)
			{
				if (component is Transform)
					return;
				if (component is Behaviour b)
				{
					EngineLoop.Disable(b);
					if (b.awoken)
						EngineLoop.Call(b, "OnDestroy");
				}
				component.gameObject.components.Remove(component);
			}
			obj.destroyed = true;
		}

		static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_InstanceId = Interlocked.Increment(ref nextInstanceId);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, map);
			root.name = source.name + "(Clone)";
			if (parent != null)
				root.transform.SetParentSilently(parent);
			if (position.HasValue)
				root.transform.position = position.Value;
			if (rotation.HasValue)
				root.transform.rotation = rotation.Value;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is Component c && !(c is Transform))
					CopyFields(pair.Key, c, map);
			if (root.activeInHierarchy)
				EngineLoop.Activate(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, (Transform)Activator.CreateInstance(source.transform.GetType(), true));
			go.SetActiveSilently(source.activeSelf);
			go.placeholder = source.placeholder;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				if (c is Behaviour b)
					((Behaviour)copy).m_Enabled = b.m_Enabled;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, map).transform.SetParentSilently(go.transform);
			return go;
		}

		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t == typeof(MonoBehaviour) || f.IsInitOnly)
						continue;
					if (!engineType && ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute), false)))
						continue;
					object value = f.GetValue(source);
					if (value is Object o)
						f.SetValue(target, map.TryGetValue(o, out Object mapped) ? mapped : o);
					else if (value is Array array)
					{
						Array copy = (Array)array.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m))
								copy.SetValue(m, i);
						f.SetValue(target, copy);
					}
					else if (value is Events.UnityEvent unityEvent)
						f.SetValue(target, unityEvent.Copy(map));
					else if (value is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						IList copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object e in list)
							copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
						f.SetValue(target, copy);
					}
					else if (engineType || value == null || f.FieldType.IsValueType || value is string || f.FieldType.IsDefined(typeof(SerializableAttribute), false))
						f.SetValue(target, value);
				}
			}
		}
	}

	public class ScriptableObject : Object
	{
	}
}
