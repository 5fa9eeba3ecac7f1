using UnityEngine;

namespace Svelto.Context.Unity.Internal
{
	/// <summary>
	/// Added beside a MonoBehaviour handed to the context; tells the context when it is destroyed.
	/// </summary>
	public class GameObjectDestroyedHandlerNew : MonoBehaviour, IDontInject
	{
		MonoBehaviour _behaviour;
		IUnityContext _root;

		public void Init(MonoBehaviour behaviour, IUnityContext root)
		{
			_behaviour = behaviour;
			_root = root;
		}

		// A copy made with its object (a template instantiated) was never handed to a context: it tells nobody.
		void OnDestroy()
		{
			if (_root != null)
				_root.OnMonoBehaviourRemoved(_behaviour);
		}
	}
}
