using System.Collections;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Builds the scene's composition root in Awake and hands it every MonoBehaviour below this
/// object, inactive ones included. The root is told the framework started once those behaviours
/// have had their Start (they register with the root's classes there), and stopped in OnDestroy.
/// </summary>
class UnityContext<T> : Svelto.IoC.UnityContext where T : class, ICompositionRoot, IUnityContext, new()
{
	T _applicationRoot;

	protected virtual void Awake()
	{
		_applicationRoot = new T();

		var factory = new ContextMonoBehaviourFactory(_applicationRoot);
		foreach (var monoBehaviour in transform.GetComponentsInChildren<MonoBehaviour>(true))
			factory.Build(monoBehaviour);
	}

	IEnumerator Start()
	{
		yield return null;

		_applicationRoot.OnFrameworkInitialized();
	}

	void OnDestroy()
	{
		_applicationRoot.OnFrameworkDestroyed();
	}
}
