/*
 * Button handler that closes the current screen, then switches to the singleplayer sandbox through
 * a command built from the injected world switching service.
 */
using Svelto.IoC;
using UnityEngine;

	public sealed class EnterPlanetSandboxButton : MonoBehaviour
	{
		[Inject(true)]
		internal WorldSwitching worldSwitching { private get; set; }

		[Inject(true)]
		internal GUIInputController guiInputController { private get; set; }

		void OnClick()
		{
			guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
			var command = new SwitchToSinglePlayerSandboxCommand(worldSwitching);
			command.Execute();
		}
	}
