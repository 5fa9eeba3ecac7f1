/*
 * Button handler that toggles the GUI to the practice mode screen when clicked.
 */
using Mothership;
using Svelto.IoC;
using UnityEngine;

	public sealed class EnterPlanetSinglePlayerButton : MonoBehaviour
	{
		[Inject(true)]
		internal GUIInputController guiInputController { private get; set; }

		void OnClick() {
			guiInputController.ChangeScreenState(GuiScreens.PracticeMode, GuiInputType.Toggle);
		}

	}
