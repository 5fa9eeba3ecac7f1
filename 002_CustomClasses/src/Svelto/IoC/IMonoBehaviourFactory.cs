using System;
using UnityEngine;

namespace Svelto.IoC
{
	/// <summary>
	/// Hands MonoBehaviours made at run time to the context.
	/// </summary>
	public interface IMonoBehaviourFactory
	{
		M Build<M>(Func<M> constructor) where M : MonoBehaviour;
		MonoBehaviour Build(MonoBehaviour mb);
	}
}
