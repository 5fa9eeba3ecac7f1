/*
 * On Awake, creates a new composition root of type T and injects its container into every
 * MonoBehaviour on this object and its children, inactive ones included.
 */
using UnityEngine;

namespace Svelto.IoC
{
	public class UnityRoot<T>:UnityRoot where T:class, ICompositionRoot, new()
	{
		private T _applicationRoot;

		void Awake()
		{
			Init();
		}

		protected virtual void Init()
		{
			_applicationRoot = new T();

			var monoBehaviours = transform.GetComponentsInChildren<MonoBehaviour>(true);

            foreach (var monoBehaviour in monoBehaviours)
				_applicationRoot.container.Inject(monoBehaviour);
		}
	}
}
