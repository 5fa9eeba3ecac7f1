using System;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// An error dialog about the game server connection, whose OK button takes the player back to
    /// the mothership. The dialog opens once per command.
    /// </summary>
    internal abstract class DisplayConnectionErrorCommand : ICommand
    {
        [Inject]
        internal GUIInputController guiInputController { private get; set; }

        [Inject]
        internal ICommandFactory commandFactory { private get; set; }

        protected DisplayConnectionErrorCommand(IGameObjectFactory factory, string header, string body)
        {
            _factory = factory;
            _header = header;
            _body = body;
        }

        public void Execute()
        {
            if (_shown)
                return;
            _shown = true;

            GenericErrorData errorData = new GenericErrorData { okButtonText = "OK" };
            errorData.header = _header;
            errorData.body = _body;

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
        readonly string _header;
        readonly string _body;
    }
}
