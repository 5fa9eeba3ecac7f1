using Framework.ES;
using Simulation;
using Svelto.Command;
using Svelto.IoC;

/// <summary>
/// Classic mode pause menu. Like the online menu it never pauses the simulation; with no respawns
/// it offers only leaving and resuming, and a dead player gets the spectator menu.
/// </summary>
internal sealed class PauseMenuControllerClassicMode : IComponent, IGUIDisplay, IPauseMenuController
{
    [Inject(true)]
    public ICommandFactory commandFactory { private get; set; }

    [Inject(true)]
    public GUIInputController guiInputController { private get; set; }

    [Inject(true)]
    public PlayerTeamsContainer playerTeamsContainer { private get; set; }

    [Inject(true)]
    public LivePlayersContainer livePlayersContainer { private get; set; }

    private PauseMenuWidget _pauseMenu;

    public GuiScreens screenType { get { return GuiScreens.PauseMenu; } }

    public TopBarStyle topBarStyle { get { return TopBarStyle.OffScreen; } }

    public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyEsc; } }

    public bool isScreenBlurred { get { return true; } }

    public PauseMenuWidget pauseMenu { set { _pauseMenu = value; } }

    public GUIShowResult Show()
    {
        if (livePlayersContainer.IsPlayerAlive(TargetType.Player, playerTeamsContainer.localPlayerId))
            _pauseMenu.Show(MenuType.ClassicMode);
        else
            _pauseMenu.Show(MenuType.Spectator);

        return GUIShowResult.Showed;
    }

    public bool Hide()
    {
        _pauseMenu.Hide();

        return true;
    }

    public bool IsActive()
    {
        return _pauseMenu.IsActive();
    }

    /// <summary>
    /// Confirm leaves the battle, Cancel resumes. Other button types are ignored.
    /// </summary>
    public void Clicked(ButtonType buttonType)
    {
        switch (buttonType)
        {
            case ButtonType.Confirm:
                Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));
                commandFactory.Build<ConfirmExitPlanetCommand>().Execute();
                guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
                break;
            case ButtonType.Cancel:
                Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));
                guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
                break;
        }
    }
}
