using System.Collections.Generic;
using Svelto.IoC;
using UnityEngine;

namespace Svelto.Context
{
	/// <summary>
	/// Instantiates prefabs and hands every MonoBehaviour of the copy, inactive ones included, to
	/// the root through a ContextMonoBehaviourFactory.
	/// </summary>
	public class ContextGameObjectFactory : IGameObjectFactory
	{
		readonly ContextMonoBehaviourFactory _monoBehaviourFactory;
		readonly Dictionary<string, KeyValuePair<GameObject, GameObject>> _prefabs = new Dictionary<string, KeyValuePair<GameObject, GameObject>>();

		public ContextGameObjectFactory(IUnityContext root)
		{
			_monoBehaviourFactory = new ContextMonoBehaviourFactory(root);
		}

		/// <summary>
		/// A later prefab under the same name replaces the earlier one.
		/// </summary>
		public void AddPrefab(GameObject prefab, string name, GameObject parent)
		{
			_prefabs[name] = new KeyValuePair<GameObject, GameObject>(prefab, parent);
		}

		/// <summary>
		/// A name no AddPrefab registered (its prefab is not in this scene) gives a blank object of that name.
		/// </summary>
		public GameObject Build(string name)
		{
			KeyValuePair<GameObject, GameObject> entry;
			if (_prefabs.TryGetValue(name, out entry) == false)
				return new GameObject(name);

			var go = Build(entry.Key);

			if (entry.Value != null)
				go.transform.SetParent(entry.Value.transform, false);

			return go;
		}

		public GameObject Build(GameObject prefab)
		{
			var go = Object.Instantiate(prefab);

			foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
				_monoBehaviourFactory.Build(mb);

			return go;
		}
	}
}
