using UnityEngine;

namespace Svelto.IoC
{
	/// <summary>
	/// Instantiates prefabs and hands their MonoBehaviours to the context.
	/// </summary>
	public interface IGameObjectFactory
	{
		/// <summary>
		/// Registers a prefab under a name; Build(name) places its copies under parent.
		/// </summary>
		void AddPrefab(GameObject prefab, string name, GameObject parent);

		GameObject Build(string name);
		GameObject Build(GameObject prefab);
	}
}
