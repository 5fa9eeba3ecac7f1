/*
 * Runs a per-frame global UI toggle. The static UIEnabled decides whether every UICamera's object
 * is active. Cameras are searched for again when the cached array is empty, holds a destroyed
 * entry, or ForceInvalid is set. Quit forces the UI on and the toggle input flips it; both changes
 * apply on the next Update. While IsScreenOpen is true, the UI is always on.
 */
using UnityEngine;

namespace CustomClasses.UI
{
	public class ToggleUIController : MonoBehaviour
	{
		public static bool IsRunning = false;
		public static bool UIEnabled = true;
		public static bool ForceInvalid = false;
		public static ToggleUIController Instance = null;

		public static bool IsScreenOpen = false;

		private bool _uiEnabledPrev;
		private UICamera[] uiCam = new UICamera[0];

		public void Update()
		{
			if (IsScreenOpen)
			{
				UIEnabled = true;
			}

			bool search = ForceInvalid || uiCam.Length == 0;
			foreach (UICamera cam in uiCam)
			{
				if (cam == null)
				{
					search = true;
				}
			}

			if (search)
			{
				// Old cameras are re-enabled before the search, because FindObjectsOfType does not
				// return inactive objects and hidden cameras would otherwise be lost.
				foreach (UICamera cam in uiCam)
				{
					if (cam != null)
					{
						cam.gameObject.SetActive(true);
					}
				}
				uiCam = FindObjectsOfType<UICamera>();
				ForceInvalid = false;
				foreach (UICamera cam in uiCam)
				{
					cam.gameObject.SetActive(UIEnabled);
				}
			}

			// HUDEngine.OnToggledUI is called once per change, not every frame.
			if (_uiEnabledPrev != UIEnabled)
			{
				Utility.Console.Log(string.Format("UI toggled: {0}", UIEnabled));
				foreach (UICamera cam in uiCam)
				{
					cam.gameObject.SetActive(UIEnabled);
				}

				HUDEngine.OnToggledUI(UIEnabled);
			}

			_uiEnabledPrev = UIEnabled;

			if (InputRemapper.Instance.GetButtonDown(InputActions.QUIT_INPUT_AXIS_NAME))
			{
				UIEnabled = true;
			}

			if (InputRemapper.Instance.GetButtonDown(InputActions.TOGGLE_UI))
			{
				UIEnabled = !UIEnabled;
			}
		}
	}
}
