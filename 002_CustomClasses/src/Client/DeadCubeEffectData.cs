using Svelto.IoC;
using UnityEngine;

namespace Client
{
	public sealed class DeadCubeEffectData : MonoBehaviour, IInitialize
	{
		/*Effects prefabs*/
		//prefab to instantiate on enemy robot cube , upon robot death.
		public GameObject deadCubePrefabPlayer;

		//prefab to instantiate on enemy robot cube , upon robot death(Debris - Player)
		public GameObject debrisPrefabPlayer;

		public GameObject protoniumDestroy;
		public GameObject protoniumDestroy_E;

		[Inject(true)]
		internal DestructionManager destructionManager { private get; set; }

		public void OnDependenciesInjected()
		{
			// Hands itself to the destruction manager, so these prefabs reach it only after
			// injection.
			destructionManager.SetEffectData(this);
		}
	}
}
