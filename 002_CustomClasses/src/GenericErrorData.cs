using System;

/// <summary>
/// What an error or info dialogue shows: header, body, one or two buttons and what each does, and
/// which button Enter and Esc press.
/// </summary>
public class GenericErrorData
{
	public enum KeybindBehaviour
	{
		None,
		ClickOK,
		ClickCancel,
	}

	public string header;
	public string body;
	public string okButtonText;
	public string cancelButtonText;
	public Action onOkClicked;
	public Action onCancelClicked;
	public KeybindBehaviour enterPressedBehaviour = KeybindBehaviour.ClickOK;
	public KeybindBehaviour escPressedBehaviour = KeybindBehaviour.ClickOK;

	public GenericErrorData()
	{
	}

	public GenericErrorData(string header, string body)
		: this(header, body, "OK", null)
	{
	}

	public GenericErrorData(string header, string body, string okButtonText, Action onOkClicked)
	{
		this.header = header;
		this.body = body;
		this.okButtonText = okButtonText;
		this.onOkClicked = onOkClicked;
	}

	/// <summary>
	/// Two buttons; Esc then presses Cancel.
	/// </summary>
	public GenericErrorData(string header, string body, string okButtonText, string cancelButtonText, Action onOkClicked, Action onCancelClicked)
		: this(header, body, okButtonText, onOkClicked)
	{
		this.cancelButtonText = cancelButtonText;
		this.onCancelClicked = onCancelClicked;
		escPressedBehaviour = KeybindBehaviour.ClickCancel;
	}

	public GenericErrorData SetEscapePressedBehaviour(KeybindBehaviour behaviour)
	{
		escPressedBehaviour = behaviour;
		return this;
	}
}
