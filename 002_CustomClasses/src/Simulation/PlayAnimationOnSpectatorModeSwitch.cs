using UnityEngine;
using Svelto.IoC;

namespace Simulation
{
	/// <summary>
	/// A Unity Monobehaviour that plays its animation when the spectator mode switch event is triggered.
	/// </summary>
	public class PlayAnimationOnSpectatorModeSwitch : MonoBehaviour, IInitialize
	{
		[Inject(true)]
		internal ISpectatorModeActivator spectatorModeActivator { private get; set; }

		/// <summary>
		/// The injection is optional, so registration is skipped when no activator is bound.
		/// </summary>
		public void OnDependenciesInjected()
		{
			if (spectatorModeActivator != null)
			{
				spectatorModeActivator.Register(PlayAnimation);
			}
		}

		void OnDestroy()
		{
			if (spectatorModeActivator != null)
			{
				spectatorModeActivator.Unregister(PlayAnimation);
			}
		}

		/// <summary>
		/// Both arguments are ignored; any switch activates the object and plays its default
		/// animation.
		/// </summary>
		void PlayAnimation(int myKiller, bool enabled)
		{
			gameObject.SetActive(true);
			animation.Play();
		}
	}
}
