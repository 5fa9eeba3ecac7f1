using Framework.ES;
using Svelto.IoC;

/// <summary>
/// Screen entry for information dialogs: ShowInfoDialogue opens the shared dialog, and each button
/// closes it before running the caller's action.
/// </summary>
internal sealed class GenericInfoDisplay : IComponent, IGUIDisplay
{
    [Inject(true)]
    internal IGameObjectFactory gameObjectFactory { private get; set; }

    GenericErrorDialogue _dialogue;

    public GuiScreens screenType { get { return GuiScreens.Info; } }
    public TopBarStyle topBarStyle { get { return TopBarStyle.Default; } }
    public ShortCutMode shortCutMode { get { return ShortCutMode.NoKeyboardInputAllowed; } }
    public bool isScreenBlurred { get { return true; } }

    public void ShowInfoDialogue(GenericErrorData data)
    {
        if (_dialogue == null)
            _dialogue = gameObjectFactory.Build("ErrorDialog").GetComponent<GenericErrorDialogue>();

        var onOk = data.onOkClicked;
        data.onOkClicked = () =>
        {
            _dialogue.Close();
            if (onOk != null)
                onOk();
        };

        var onCancel = data.onCancelClicked;
        data.onCancelClicked = () =>
        {
            _dialogue.Close();
            if (onCancel != null)
                onCancel();
        };

        _dialogue.Open(data);
    }

    public GUIShowResult Show()
    {
        return IsActive() ? GUIShowResult.Showed : GUIShowResult.NotShowed;
    }

    public bool Hide()
    {
        if (_dialogue != null)
            _dialogue.Close();
        return true;
    }

    public bool IsActive()
    {
        return _dialogue != null && _dialogue.isOpen;
    }
}
