/*
 * A MonoBehaviour that hands itself to TechTreeDisplay on Start and starts hidden. It shows or
 * hides its GameObject and passes show and refresh requests to a child TechTreeLayout.
 */
using UnityEngine;
using Svelto.IoC;

namespace Mothership
{
	public sealed class TechTree : MonoBehaviour
	{
		private bool _isActive = false;
		private bool _refresh = false;

		[Inject(true)]
		internal TechTreeDisplay techTreeDisplay { private get; set; }
		
		private void Start()
		{
			techTreeDisplay.techTree = this;
			Hide();
		}

		public void Show()
		{
			_isActive = true;
			gameObject.SetActive(true);
			TechTreeLayout techTreeLayoutInst = gameObject.GetComponentInChildren<TechTreeLayout>();
			if (techTreeLayoutInst != null)
			{
				techTreeLayoutInst.ShowTechTree ();
				if (_refresh)
				{
					techTreeLayoutInst.RefreshTechTree ();
					_refresh = false;
				}
			}
			
			AnalyticsEvent.BI_AccessTechTree ();
		}

		public void Hide()
		{
			_isActive = false;
			gameObject.SetActive(false);
		}

		public bool IsActive()
		{
			return _isActive;
		}

		internal void Refresh()
		{
			TechTreeLayout techTreeLayoutInst = gameObject.GetComponentInChildren<TechTreeLayout>();
			if (techTreeLayoutInst != null)
			{
				techTreeLayoutInst.RefreshTechTree();
			}
			else
			{
				// GetComponentInChildren skips inactive objects, so no layout is found while the
				// tree is hidden. The flag defers the refresh to the next Show, which activates
				// the object before looking up the layout.
				_refresh = true;
			}
		}
	}
}
