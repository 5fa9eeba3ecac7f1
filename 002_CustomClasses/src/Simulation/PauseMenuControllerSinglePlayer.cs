/*
 * Serves the pause menu in single-player battles, where showing it pauses the game and hiding it
 * resumes play. Show picks the single-player menu or, if the local player is dead, the spectator
 * menu. Button clicks from the widget arrive through Clicked and lead to returning to the
 * mothership, continuing, or self-destructing; self-destruct is gated by the teleport cooldown
 * controller, with the attempt window closed by a coroutine after 2.5 seconds.
 */
using Framework.ES;
using Svelto.IoC;
using Svelto.Command;

namespace Simulation
{
    internal sealed class PauseMenuControllerSinglePlayer : IComponent, IGUIDisplay, IPauseMenuController
    {
        [Inject(true)]
        public IPauseManager pauseManager { private get; set; }

        [Inject(true)]
        public ITeleportCooldownController teleportCooldownController { private get; set; }

        [Inject(true)]
        public ICommandFactory commandFactory { private get; set; }

        [Inject(true)]
        public GUIInputController guiInputController { private get; set; }

        [Inject(true)]
        public NetworkMachineManager networkMachineManager { private get; set; }

        [Inject(true)]
        public LivePlayersContainer livePlayersContainer { private get; set; }

        [Inject(true)]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(true)]
        private BattleEndReporter battleEndReporter { get; set; }

        private PauseMenuWidget _pauseMenu;

        public GuiScreens screenType { get { return GuiScreens.PauseMenu; } }

        public TopBarStyle topBarStyle { get { return TopBarStyle.OffScreen; } }

        public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyEsc; } }

        public bool isScreenBlurred { get { return true; } }

        public PauseMenuWidget pauseMenu { set { _pauseMenu = value; } }

        public event System.Action OnShowPauseMenu = () => { };

        public GUIShowResult Show()
        {
            // This checks IsPlayerDead, so the single-player menu shows unless the player is
            // reported dead.
            if (!livePlayersContainer.IsPlayerDead(TargetType.Player, playerTeamsContainer.localPlayerId))
            {
                _pauseMenu.Show(MenuType.SinglePlayer);
            }
            else
            {
                _pauseMenu.Show(MenuType.Spectator);
            }

            OnShowPauseMenu();

            // Show always pauses and returns Showed, with no lobby check.
            pauseManager.Pause(true);

            return GUIShowResult.Showed;
        }

        public bool Hide()
        {
            _pauseMenu.Hide();
            // Hide unpauses the game, restoring the state that Show changed.
            pauseManager.Pause(false);
            return true;
        }

        public bool IsActive()
        {
            return _pauseMenu.IsActive();
        }

        void BackToMothership()
        {
            Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));

            // Leaves the battle: the command is built with true, the menu is closed, keyboard
            // shortcuts are disabled, and the battle end is reported with false.
            SwitchToMothershipCommand switchToMothershipCommand = commandFactory.Build<SwitchToMothershipCommand>(true);
            switchToMothershipCommand.Execute();

            guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);

            // Set after the screen change so it is not overwritten by it.
            guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
            battleEndReporter.Dispatch(false);
        }

        void ContinueBattle()
        {
            Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));

            guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
        }

        void SelfDestruct()
        {
            Utility.Console.Log($"{this.GetType()}:SelfDestruct");

            Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));

            // The attempt is marked as started before the permission check, and it is ended by the
            // coroutine whether or not the self-destruct command ran.
            teleportCooldownController.TeleportAttemptStarted();

            if (teleportCooldownController.TeleportIsAllowed())
            {
                OnSelfDestructClientCommand onSelfDestructClientCommand = commandFactory.Build<OnSelfDestructClientCommand>();
                onSelfDestructClientCommand.Execute();
            }

            guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
            TaskRunner.Instance.Run(TeleportAttemptEnd());
        }

        System.Collections.IEnumerator TeleportAttemptEnd()
        {
            // The same 2.5-second window that the respawn controller uses, written here as a
            // literal.
            yield return WaitCache.GetWait(2.5f);
            teleportCooldownController.TeleportAttemptEnded();
        }

        /// <summary>
        /// Confirm returns to the mothership, Cancel continues, Teleport self-destructs; other
        /// button types do nothing.
        /// </summary>
        public void Clicked(ButtonType buttonType)
        {
            switch (buttonType)
            {
                case ButtonType.Confirm: BackToMothership(); break;
                case ButtonType.Cancel: ContinueBattle(); break;
                case ButtonType.Teleport: SelfDestruct(); break;
            }
        }
    }
}
