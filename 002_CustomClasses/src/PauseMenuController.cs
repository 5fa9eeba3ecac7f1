/*
 * Screen controller for the pause menu. Show opens the widget in its Mothership layout, pauses
 * through the injected pause manager and raises OnShowPauseMenu; Hide closes the widget and
 * unpauses. The widget is not injected; it is handed in through the write-only pauseMenu setter,
 * which PauseMenuWidget calls from Start. Show, Hide and IsActive therefore need that call to have
 * happened. Button presses forwarded by the widget reach Clicked, which drives the quit
 * confirmation and plays the UI select sound at each step.
 */
using System;
using Framework.ES;
using Svelto.IoC;

internal sealed class PauseMenuController : IComponent, IGUIDisplay, IPauseMenuController
{
    private PauseMenuWidget _pauseMenu;

    [Inject(true)]
    public IPauseManager pauseManager { private get; set; }
    [Inject(true)]
    public GUIInputController guiInputController { private get; set; }

    public GuiScreens screenType
    {
        get { return GuiScreens.PauseMenu; }
    }

    public TopBarStyle topBarStyle
    {
        get { return TopBarStyle.OffScreen; }
    }

    public ShortCutMode shortCutMode
    {
        get { return ShortCutMode.OnlyEsc; }
    }

    public bool isScreenBlurred
    {
        get { return true; }
    }

    /// <summary>
    /// Starts with an empty delegate, so Show can raise it without a null check when nothing has
    /// subscribed.
    /// </summary>
    public event Action OnShowPauseMenu = delegate { };

    public PauseMenuWidget pauseMenu
    {
        set { _pauseMenu = value; }
    }

    public GUIShowResult Show()
    {
        _pauseMenu.Show(MenuType.Mothership);
        pauseManager.Pause(true);

        OnShowPauseMenu();

        return GUIShowResult.Showed;
    }

    private const float DISPLAY_TELEPORT_TIME = 2.5f;

    public bool Hide()
    {
        _pauseMenu.Hide();
        pauseManager.Pause(false);

        return true;
    }

    public bool IsActive()
    {
        return _pauseMenu.IsActive();
    }

    public void QuitGame()
    {
        Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));
        _pauseMenu.ShowConfirmQuitDialog(true);
    }

    public void ConfirmQuit()
    {
        Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));
        QuitManager.Quit();
    }

    public void CancelQuit()
    {
        Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));
        _pauseMenu.ShowConfirmQuitDialog(false);
    }

    /// <summary>
    /// Only QuitGame, Confirm and Cancel do anything; any other button value is ignored. Here
    /// Confirm always means confirming the quit.
    /// </summary>
    public void Clicked(ButtonType buttonType)
    {
        switch (buttonType)
        {
            case (ButtonType.QuitGame):
                QuitGame();
                break;

            case (ButtonType.Confirm):
                ConfirmQuit();
                break;

            case ButtonType.Cancel:
                CancelQuit();
                break;
        }
    }
}
