/*
 * Shows and hides the depot object and tracks this in a flag; Start registers the depot with the
 * injected display, then hides it.
 */
using UnityEngine;

public sealed class CubeDepot : MonoBehaviour
{
		[Svelto.IoC.Inject(true)]
		internal CubeDepotDisplay cubeDepotDisplay {
				private get;
				set;
		}

		[Svelto.IoC.Inject(true)]
		internal ICubeDepotData cubeDepot {
				private get;
				set;
		}

		[Svelto.IoC.Inject(true)]
		internal Mothership.IWallet wallet {
				private get;
				set;
		}

		private Transform gameContext;
		private bool _isActive;

		void Start ()
		{
				cubeDepotDisplay.cubeDepot = this;
				Hide ();
		}

		public void Show ()
		{
				_isActive = true;
				this.gameObject.SetActive (true);
				// The layout is optional; without one, Show still activates the object and logs
				// the analytics event.
				CubeDepotLayout cubeDepotLayout = this.gameObject.GetComponentInChildren<CubeDepotLayout> ();
				if (cubeDepotLayout != null) {
						cubeDepotLayout.ShowCubeDepot ();
				}
				AnalyticsEvent.BI_AccessDepot ();
		}

		public void Hide ()
		{
				_isActive = false;
				this.gameObject.SetActive (false);
		}

		public bool IsActive ()
		{
				// Reports the flag set by Show and Hide, not the object's active state.
				return _isActive;
		}
}
