/*
 * Per-tick keyboard shortcuts for the simulation GUI. Unless keyboard input is disallowed, the
 * Quit button toggles the pause menu. The garage screen is either forced open during a respawn or
 * toggled by the robot switcher button.
 */
namespace Simulation
{
    using CustomClasses.Simulation.RobotSwitching;
    using Framework.Tick;

    internal sealed class GUIShortcutTicker_Simulation : ITickable
    {
        private HintSystemController _hintSystem;
        private GUIInputController _inputController;

        public GUIShortcutTicker_Simulation(GUIInputController inputController, HintSystemController hints)
        {
            this._inputController = inputController;
            this._hintSystem = hints;
        }

        public void Tick(float delta)
        {
            if (this._inputController.GetShortCutMode() != ShortCutMode.NoKeyboardInputAllowed)
            {
                if (InputRemapper.Instance.GetButtonDown("Quit"))
                {
                    this._inputController.ToggleScreenViaShortcut(GuiScreens.PauseMenu);
                }
            }
            // The respawn branch comes first, so the switcher button is not checked while
            // respawning, and the garage is shown on each tick it is not already the active
            // screen.
            if (RobotSelectorControllerSim.isRespawning && (this._inputController.GetActiveScreen() != GuiScreens.Garage))
            {
                this._inputController.ChangeScreenState(GuiScreens.Garage, GuiInputType.Show);
            }
            else if (((WorldSwitching.GetGameState() == GameState.Simulation) && MachineSwitcherInfo.Enabled) && InputRemapper.Instance.GetButtonDown(InputActions.OPEN_ROBOT_SWITCHER))
            {
                this._inputController.ToggleScreenViaShortcut(GuiScreens.Garage);
            }
        }
    }
}
