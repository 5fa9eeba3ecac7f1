/*
 * Shows a server warning to the player as an error dialog whose OK button returns to the
 * mothership, unless a replay is being played back, in which case the warning is only logged. The
 * string code comes from Inject, which must run before Execute; Execute then deactivates the data
 * sender, blocks keyboard shortcuts and stops any running replay recording.
 */
using System;
using CustomClasses.ReplaySystem;
using Simulation;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;
using Utility;

internal sealed class DisplayGameServerWarningClientCommand : Svelto.Command.ICommand, IInjectableCommand
{
	[Inject]
	internal GUIInputController guiInputController { private get; set; }

	[Inject]
	internal ICommandFactory commandFactory { private get; set; }

	[Inject]
	internal DataSenderClient dataSender { private get; set; }

    [Inject]
    internal IReplayRecorder replayRecorder { private get; set; }

	public DisplayGameServerWarningClientCommand(IGameObjectFactory factory)
	{
        this._errorData = new GenericErrorData { okButtonText = "OK" };
        GenericErrorData errorData = this._errorData;
        errorData.onOkClicked = ((Action)Delegate.Combine(errorData.onOkClicked, new Action(delegate ()
        {
            this.ReturnToMothership();
        })));
        this._factory = factory;
	}

	public Svelto.Command.ICommand Inject<T>(T dependency)
	{
		// Any dependency that is not a StringCodeDependency becomes null here.
		this._dependency = (dependency as StringCodeDependency);
		return this;
	}

	public void Execute()
	{
        // In replay playback, the dialog, the sender and the recorder are left untouched.
        if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
        {
            string title = StringTable.Instance.GetTitle(this._dependency.stringCode);
            string body = StringTable.Instance.GetBody(this._dependency.stringCode);

            Utility.Console.Log(string.Format("DisplayGameServerWarningClientCommand received in replay playback. The message received: {0}\n{1}\n{2}",
                this._dependency.stringCode, title, body));
            return;
        }

        this.dataSender.Deactivate();
		this._errorData.header = StringTable.Instance.GetTitle(this._dependency.stringCode);
		this._errorData.body = StringTable.Instance.GetBody(this._dependency.stringCode);
		GameObject gameObject = this._factory.Build("ErrorDialog");
		GenericErrorDialogue dialogue = gameObject.GetComponent<GenericErrorDialogue>();
		GenericErrorData data = this._errorData;
		// This is appended to the shared error data, so on OK the constructor's switch handler
		// runs first, then this one closes the dialog, resets the screen state and destroys the
		// dialog object.
		data.onOkClicked = (Action)Delegate.Combine(data.onOkClicked, new Action(delegate()
		{
			dialogue.Close();
			this.guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
			UnityEngine.Object.Destroy(dialogue.gameObject);
		}));
		this.guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
		dialogue.Open(this._errorData);
        // Recording is stopped after the dialog opens, and a null recorder is skipped.
        if (this.replayRecorder != null && this.replayRecorder.IsRecording)
        {
            this.replayRecorder.StopRecording();
        }
	}

	private void ReturnToMothership()
	{
		// The flag makes repeated OK clicks trigger only one switch.
		if (!this._triggeredSwitch)
		{
			SwitchToMothershipCommand switchToMothershipCommand = this.commandFactory.Build<SwitchToMothershipCommand>();
			switchToMothershipCommand.Execute();
			this._triggeredSwitch = true;
		}
	}

	private bool _triggeredSwitch;

	private GenericErrorData _errorData;

	private GenericErrorDialogueController _errorDialog;

	private IGameObjectFactory _factory;

	private StringCodeDependency _dependency;
}
