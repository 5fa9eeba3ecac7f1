using System;
using System.Collections.Generic;
using Svelto.Context;
using UnityEngine;

/// <summary>
/// Reuses game objects instead of creating and destroying them: one pool per prefab, or per name
/// and id for objects built from scratch. A recycled object waits inactive until it is used again.
/// </summary>
public class GameObjectPool : IWaitForFrameworkDestruction
{
	readonly string _name;
	readonly Dictionary<object, Stack<GameObject>> _pools = new Dictionary<object, Stack<GameObject>>();
	readonly Dictionary<GameObject, object> _keyOfObject = new Dictionary<GameObject, object>();

	public GameObjectPool()
		: this("GameObjectPool")
	{
	}

	public GameObjectPool(string name)
	{
		_name = name;
	}

	public GameObject Use(GameObject prefab)
	{
		return Use(prefab, null, null);
	}

	public GameObject Use(GameObject prefab, Action<Component> onReuse, Action<GameObject> onCreate)
	{
		return Use(prefab, onReuse, onCreate, () => (GameObject)UnityEngine.Object.Instantiate(prefab));
	}

	public GameObject Use(string name, int poolId, Action<Component> onReuse, Action<GameObject> onCreate)
	{
		return Use(NamedKey(name, poolId), onReuse, onCreate, () => new GameObject(name));
	}

	public GameObject Use(string name, Action<Component> onReuse, Action<GameObject> onCreate, Func<GameObject> build)
	{
		return Use((object)name, onReuse, onCreate, build);
	}

	public void Preallocate(GameObject prefab, int count, Action<GameObject> onCreate)
	{
		for (int i = 0; i < count; i++)
			Store(prefab, Create(prefab, onCreate, () => (GameObject)UnityEngine.Object.Instantiate(prefab)));
	}

	public void Preallocate(string name, int poolId, int count, Action<GameObject> onCreate)
	{
		object key = NamedKey(name, poolId);
		for (int i = 0; i < count; i++)
			Store(key, Create(key, onCreate, () => new GameObject(name)));
	}

	/// <summary>
	/// How many free objects of the prefab wait in the pool.
	/// </summary>
	public int GetObjectCount(GameObject prefab)
	{
		Stack<GameObject> pool;
		return _pools.TryGetValue(prefab, out pool) ? pool.Count : 0;
	}

	/// <summary>
	/// Drops every pooled object; the scene that owned them is going away.
	/// </summary>
	public void OnFrameworkDestroyed()
	{
		foreach (KeyValuePair<object, Stack<GameObject>> pair in _pools)
		{
			foreach (GameObject pooled in pair.Value)
			{
				if (pooled != null)
					UnityEngine.Object.Destroy(pooled);
			}
		}
		_pools.Clear();
		_keyOfObject.Clear();
	}

	public void Recycle(GameObject gameObject)
	{
		Recycle(gameObject, -1);
	}

	/// <summary>
	/// Objects this pool did not create are ignored; the pool id comes from the object itself.
	/// </summary>
	public void Recycle(GameObject gameObject, int poolId)
	{
		object key;
		if (gameObject == null || !_keyOfObject.TryGetValue(gameObject, out key))
			return;

		Store(key, gameObject);
	}

	GameObject Use(object key, Action<Component> onReuse, Action<GameObject> onCreate, Func<GameObject> build)
	{
		Stack<GameObject> pool;
		while (_pools.TryGetValue(key, out pool) && pool.Count > 0)
		{
			GameObject reused = pool.Pop();
			if (reused == null)
				continue;

			reused.SetActive(true);
			if (onReuse != null)
				onReuse(reused.transform);
			return reused;
		}

		return Create(key, onCreate, build);
	}

	GameObject Create(object key, Action<GameObject> onCreate, Func<GameObject> build)
	{
		GameObject created = build();
		_keyOfObject[created] = key;
		if (onCreate != null)
			onCreate(created);
		return created;
	}

	void Store(object key, GameObject gameObject)
	{
		Stack<GameObject> pool;
		if (!_pools.TryGetValue(key, out pool))
		{
			pool = new Stack<GameObject>();
			_pools.Add(key, pool);
		}
		if (pool.Contains(gameObject))
			return;

		if (gameObject.activeSelf)
			gameObject.SetActive(false);
		pool.Push(gameObject);
	}

	string NamedKey(string name, int poolId)
	{
		return _name + "/" + name + "#" + poolId;
	}
}
