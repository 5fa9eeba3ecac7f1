using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Caches the component looked up on effect and projectile prefab instances, so repeated spawns
/// skip GetComponent; also usable as effect.GetEffect&lt;T&gt;(). Cleared when a scene ends.
/// </summary>
public static class GlobalCache
{
	static readonly Dictionary<GameObject, Component> _effects = new Dictionary<GameObject, Component>();
	static readonly Dictionary<GameObject, Component> _projectiles = new Dictionary<GameObject, Component>();

	public static T GetEffect<T>(this GameObject effect) where T : Component
	{
		return Get<T>(_effects, effect);
	}

	public static T GetProjectile<T>(this GameObject projectile) where T : Component
	{
		return Get<T>(_projectiles, projectile);
	}

	public static void CleanUp()
	{
		_effects.Clear();
		_projectiles.Clear();
	}

	static T Get<T>(Dictionary<GameObject, Component> cache, GameObject gameObject) where T : Component
	{
		Component component;
		T typed;
		if (cache.TryGetValue(gameObject, out component) && (typed = component as T) != null)
			return typed;

		typed = gameObject.GetComponent<T>();
		cache[gameObject] = typed;
		return typed;
	}
}
