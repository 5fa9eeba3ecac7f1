using System;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// The connection to the game server was lost: an error dialog says so, and its OK button takes
    /// the player back to the mothership. The dialog opens once per command.
    /// </summary>
    internal sealed class DisplayServerDisconnectionErrorCommand : ICommand
    {
        [Inject]
        internal GUIInputController guiInputController { private get; set; }

        [Inject]
        internal ICommandFactory commandFactory { private get; set; }

        public DisplayServerDisconnectionErrorCommand(IGameObjectFactory factory)
        {
            _factory = factory;
        }

        public void Execute()
        {
            if (_shown)
                return;
            _shown = true;

            GenericErrorData errorData = new GenericErrorData { okButtonText = "OK" };
            errorData.header = "CONNECTION LOST";
            errorData.body = "The connection to the game server was lost.";

            GameObject gameObject = _factory.Build("ErrorDialog");
            GenericErrorDialogue dialogue = gameObject.GetComponent<GenericErrorDialogue>();
            errorData.onOkClicked = (Action)Delegate.Combine(errorData.onOkClicked, new Action(delegate()
            {
                dialogue.Close();
                guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
                UnityEngine.Object.Destroy(dialogue.gameObject);
                commandFactory.Build<SwitchToMothershipCommand>().Execute();
            }));
            guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
            dialogue.Open(errorData);
        }

        bool _shown;
        readonly IGameObjectFactory _factory;
    }
}
