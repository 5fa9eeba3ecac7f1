/*
 * Serves the pause menu in respawn battles, where the game is not paused. Show picks the respawn
 * or spectator menu depending on whether the local player is alive, but only after the lobby start
 * screen has closed. Button clicks from the widget arrive through Clicked and lead to continuing,
 * teleporting through self-destruct, or quitting. Outside replays, teleporting and quitting are
 * gated by the teleport cooldown controller, whose attempt window is closed by a coroutine after
 * DISPLAY_TELEPORT_TIME seconds.
 */
using System.Collections;
using Framework.ES;
using Svelto.IoC;
using Svelto.Command;

namespace Simulation
{
    internal sealed class PauseMenuControllerRespawns : IComponent, IGUIDisplay, IPauseMenuController
    {
        [Inject(true)]
        public ICommandFactory commandFactory { private get; set; }

        [Inject(true)]
        public ITeleportCooldownController teleportCooldownController { private get; set; }

        [Inject(true)]
        public GUIInputController guiInputController { private get; set; }

        [Inject(true)]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(true)]
        public LivePlayersContainer livePlayersContainer { private get; set; }

        [Inject(true)]
        public LobbyGameStartPresenter LobbyGameStartPresenter { private get; set; }

        /// <summary>
        /// The length, in seconds, of a teleport attempt before TeleportAttemptEnded is called.
        /// </summary>
        private const float DISPLAY_TELEPORT_TIME = 2.5f;

        private PauseMenuWidget _pauseMenu;

        public GuiScreens screenType { get { return GuiScreens.PauseMenu; } }

        public TopBarStyle topBarStyle { get { return TopBarStyle.OffScreen; } }

        public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyEsc; } }

        public bool isScreenBlurred { get { return true; } }

        /// <summary>
        /// The widget must be assigned before Show, Hide or IsActive are called, since each uses it
        /// directly.
        /// </summary>
        public PauseMenuWidget pauseMenu { set { _pauseMenu = value; } }

        /// <summary>
        /// Starting with an empty handler lets the event be raised without a null check.
        /// </summary>
        public event System.Action OnShowPauseMenu = () => { };

        public GUIShowResult Show()
        {
            // The menu cannot open while the lobby start screen is still up, and NotShowed is
            // returned.
            if (LobbyGameStartPresenter.hasBeenClosed)
            {
                if (livePlayersContainer.IsPlayerAlive(TargetType.Player, playerTeamsContainer.localPlayerId))
                {
                    _pauseMenu.Show(MenuType.Respawns);
                    OnShowPauseMenu();
                    return GUIShowResult.Showed;
                }
                _pauseMenu.Show(MenuType.Spectator);
                OnShowPauseMenu();
                return GUIShowResult.Showed;
            }
            else
                return GUIShowResult.NotShowed;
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
        /// Closing the pause menu is left to the GUI input controller by toggling to the None
        /// screen.
        /// </summary>
        void ContinueBattle()
        {
            Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));

            guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
        }

        void SelfDestruct()
        {
            Utility.Console.Log($"{this.GetType()}:SelfDestruct");

            // During a replay, the teleport button only closes the menu.
            if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
            {
                guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
            }
            else
            {
                Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));

                // The attempt is marked as started before the permission check, and the coroutine
                // below ends it whether or not the teleport ran.
                teleportCooldownController.TeleportAttemptStarted();

                if (teleportCooldownController.TeleportIsAllowed()) 
                {
                    OnSelfDestructClientCommand onSelfDestructClientCommand = commandFactory.Build<OnSelfDestructClientCommand>();
                    onSelfDestructClientCommand.Execute();
                }

                guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
                TaskRunner.Instance.Run(TeleportAttemptEnd());
            }
        }

        void QuitBattleWithConfirm()
        {
            Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));

            // A replay skips the cooldown and asks for exit confirmation at once.
            bool isReplay = (WorldSwitching.GetGameState() == GameState.SimulationReplay);

            if (isReplay)
            {
                ConfirmExitPlanetCommand confirmSelfDestructCommand = commandFactory.Build<ConfirmExitPlanetCommand>();
                confirmSelfDestructCommand.Execute();
            }
            else
            {
                // The cooldown controller must allow the attempt before the exit confirmation
                // command is run.
                teleportCooldownController.TeleportAttemptStarted();

                if (teleportCooldownController.TeleportIsAllowed())
                {
                    ConfirmExitPlanetCommand confirmSelfDestructCommand = commandFactory.Build<ConfirmExitPlanetCommand>();
                    confirmSelfDestructCommand.Execute();
                }

                TaskRunner.Instance.Run(TeleportAttemptEnd());
            }

            // The menu is closed in both branches after the command is issued.
            guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
        }

        /// <summary>
        /// Waits DISPLAY_TELEPORT_TIME seconds, then ends the teleport attempt started by
        /// SelfDestruct or QuitBattleWithConfirm.
        /// </summary>
        IEnumerator TeleportAttemptEnd()
        {
            yield return WaitCache.GetWait(DISPLAY_TELEPORT_TIME);
            teleportCooldownController.TeleportAttemptEnded();
        }

        /// <summary>
        /// Unlisted button types are ignored.
        /// </summary>
        public void Clicked(ButtonType buttonType)
        {
            switch (buttonType)
            {
                case ButtonType.Confirm: QuitBattleWithConfirm(); break;
                case ButtonType.Cancel: ContinueBattle(); break;
                case ButtonType.Teleport: SelfDestruct(); break;
            }
        }
    }
}
