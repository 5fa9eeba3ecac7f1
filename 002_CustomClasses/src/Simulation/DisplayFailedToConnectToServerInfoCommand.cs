using System;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// The game server could not be reached: an error dialog says so, and its OK button takes
    /// the player back to the mothership. The dialog opens once per command.
    /// </summary>
    internal sealed class DisplayFailedToConnectToServerInfoCommand : ICommand
    {
        [Inject]
        internal GUIInputController guiInputController { private get; set; }

        [Inject]
        internal ICommandFactory commandFactory { private get; set; }

        public DisplayFailedToConnectToServerInfoCommand(IGameObjectFactory factory)
        {
            _factory = factory;
        }

        public void Execute()
        {
            if (_shown)
                return;
            _shown = true;

            GenericErrorData errorData = new GenericErrorData { okButtonText = "OK" };
            errorData.header = "CONNECTION FAILED";
            errorData.body = "Could not connect to the game server.";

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
