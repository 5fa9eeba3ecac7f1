/*
 * Shows this object only while the active GUI screen is None or Chat. It hides the object on any
 * other screen, reacting only to screen-change events.
 */
using UnityEngine;
using Svelto.IoC;

public sealed class HUDCursorModeHider : MonoBehaviour
{
	[Inject(true)]
	internal GUIInputController inputController { private get; set; }

    private void Start()
    {
        this.inputController.OnScreenStateChange += this.OnScreenChange;
    }

	private void OnScreenChange()
	{
		if (inputController.GetActiveScreen() == GuiScreens.None || inputController.GetActiveScreen() == GuiScreens.Chat)
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		this.inputController.OnScreenStateChange -= this.OnScreenChange;
	}
}
