using UnityEngine;

namespace Svelto.Context
{
	/// <summary>
	/// The root that receives the scene's MonoBehaviours as they are made and destroyed.
	/// </summary>
	public interface IUnityContext
	{
		void OnMonoBehaviourAdded(MonoBehaviour behaviour);
		void OnMonoBehaviourRemoved(MonoBehaviour behaviour);
	}
}
