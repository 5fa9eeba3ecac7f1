/*
 * Shows a shared error dialogue from anywhere. Init must run first: it builds the dialogue object
 * and clears the cached component, which InitErrorWindow then fetches on the first show.
 * ShowErrorWindow wraps the OK and cancel callbacks so the dialogue closes before the caller's
 * code runs, then opens the dialogue and logs the body.
 */
using System.Collections.Generic;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;
using Utility;

public static class ErrorWindow
{
	private static GenericErrorDialogue _dialogue;
	private static GameObject _errorWindow;

	public static void Init(IGameObjectFactory factory)
	{
		_errorWindow = factory.Build("ErrorDialog");
	    _dialogue = null;
	}

	static void InitErrorWindow()
	{
		if (_dialogue == null)
		{
            _dialogue = _errorWindow.GetComponent<GenericErrorDialogue>();
		}
    }

    public static void ShowStandardErrorWindow(ServiceBehaviour behaviour) {
        // The OK action checks MainBehaviour when clicked, not when shown, so a null behaviour is
        // skipped.
        ShowErrorWindow(new GenericErrorData(behaviour.errorTitle, behaviour.errorBody, behaviour.mainText, behaviour.alternativeText,
                                             () => { if (behaviour.MainBehaviour != null) behaviour.MainBehaviour(); }, behaviour.Alternative));
    }

	public static void ShowErrorWindow(GenericErrorData error)
	{
		var additionalData = new Dictionary<string,string>();
		additionalData["user"] = PlayerIOUtility.Instance.client.ConnectUserId;

        string body = error.body;
        string additionalBody = string.Empty;
        if (error.body.Contains("\r\n")) {
            var split = error.body.Split(new[] { "\r\n" }, 2, System.StringSplitOptions.None);
            body = split[0];
            additionalBody = split[1];
        }

	    InitErrorWindow();
        // The original callback is copied to a local first; capturing error.onOkClicked itself
        // would make the new lambda call itself.
        var clicked = error.onOkClicked;
        error.onOkClicked = () => {
            _dialogue.Close();
            if (clicked != null) clicked();
        };

        var cancelClicked = error.onCancelClicked;
        error.onCancelClicked = () => {
            _dialogue.Close();
            if (cancelClicked != null) cancelClicked();
        };

	    _dialogue.Open(error);

		Console.LogError(error.body);
	}
}
