using System;
using Framework.Tick;

/// <summary>
/// State of the lobby screen shown before a match: the countdown to the start, a status text that
/// may disappear after some seconds, and whether the screen has been closed for the match.
/// </summary>
internal sealed class LobbyGameStartPresenter : ITickable
{
    public event Action OnInitialLobbyGuiClose = delegate { };

    public bool hasBeenClosed { get; private set; }

    public string text { get; private set; }
    public float timeToStart { get; private set; }

    float _textTimeLeft = -1f;

    /// <summary>
    /// A negative numSecondsVisible keeps the text until it is replaced.
    /// </summary>
    public void SetText(string newText, int numSecondsVisible)
    {
        text = newText;
        _textTimeLeft = numSecondsVisible;
    }

    public void SetTimer(float seconds)
    {
        timeToStart = seconds;
    }

    /// <summary>
    /// Closes the screen once; later calls do nothing.
    /// </summary>
    public void OnGameStart()
    {
        if (hasBeenClosed)
            return;

        hasBeenClosed = true;
        timeToStart = 0f;
        OnInitialLobbyGuiClose();
    }

    public void Tick(float deltaSec)
    {
        if (timeToStart > 0f)
            timeToStart = Math.Max(0f, timeToStart - deltaSec);

        if (_textTimeLeft > 0f)
        {
            _textTimeLeft -= deltaSec;
            if (_textTimeLeft <= 0f)
                text = string.Empty;
        }
    }
}
