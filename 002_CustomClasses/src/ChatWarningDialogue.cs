using System;

/// <summary>
/// Shows a chat moderation warning; onAcknowledged runs when the player confirms it.
/// </summary>
internal sealed class ChatWarningDialogue
{
    public void Execute(string title, string body, Action onAcknowledged)
    {
        ErrorWindow.ShowErrorWindow(new GenericErrorData(title, body, "OK", onAcknowledged));
    }
}
