/*
 * Turns world-switch shortcuts into screen changes, acting only while the enter-planet dialogue is
 * the active screen. Each battle-mode shortcut checks its own availability object, and only when
 * that reports Enabled does it write the chosen mode into the shared DesiredGameMode and then
 * toggle the battle countdown screen. The single-player shortcut toggles practice mode instead,
 * and the sandbox shortcut does nothing.
 */
using Framework.ES;

namespace Mothership
{
    sealed class WorldSwitchInputMothership : IComponent, IInputComponent
                                             , IHandleWorldSwitchInputBossShortcut
                                             , IHandleWorldSwitchInputClassicShortcut
                                             , IHandleWorldSwitchInputMegaBossShortcut
                                             , IHandleWorldSwitchInputMultiplayerShortcut
                                             , IHandleWorldSwitchInputSinglePlayerShortcut
    {
        private GUIInputController  _guiInputController;
        private NormalBattleAvailability _normalBattleAvailability;
        private ChallengeBattleAvailability _challengebattleAvailability;
        private MegabossBattleAvailability _megabossAvailability;
        private ClassicModeAvailability _classicModeAvailability;
        private DesiredGameMode _desiredGameMode;

        /// <summary>
        /// Every collaborator comes from the constructor and is kept for the object's lifetime;
        /// none is null-checked, so a null one fails when first used.
        /// </summary>
        public WorldSwitchInputMothership(GUIInputController guiInputController,
                                          NormalBattleAvailability normalBattleAvailability,
                                          ChallengeBattleAvailability challengeBattleAvailability,
                                          MegabossBattleAvailability megabossAvailability,
                                          ClassicModeAvailability classicModeAvailability,
                                          DesiredGameMode desiredGameMode)
        {
            _guiInputController = guiInputController;
            _normalBattleAvailability = normalBattleAvailability;
            _challengebattleAvailability = challengeBattleAvailability;
            _megabossAvailability = megabossAvailability;
            _classicModeAvailability = classicModeAvailability;
            _desiredGameMode = desiredGameMode;
        }

        public void HandleWorldSwitchInputMultiplayerShortcut()
        {
            if (IsEnterPlanetDialogueActive() && _normalBattleAvailability.GetBattleAvailability() == GameModeAvailabilityState.Enabled)
            {
                // Set before the toggle, so anything that reads DesiredGameMode when the countdown
                // opens already finds Normal.
                _desiredGameMode.desiredMode = GameModeType.Normal;
                _guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Toggle);
            }
        }

        public void HandleWorldSwitchInputChallengeModeShortcut()
        {
            if (IsEnterPlanetDialogueActive() && _challengebattleAvailability.GetBattleAvailability() == GameModeAvailabilityState.Enabled)
            {
                // The challenge shortcut maps to GameModeType.Boss, not to a separate challenge
                // type.
                _desiredGameMode.desiredMode = GameModeType.Boss;
                _guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Toggle);
            }
        }

        public void HandleWorldSwitchInputMegaBossModeShortcut()
        {
            if (IsEnterPlanetDialogueActive() && _megabossAvailability.GetBattleAvailability() == GameModeAvailabilityState.Enabled)
            {
                _desiredGameMode.desiredMode = GameModeType.MegaBoss;
                _guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Toggle);
            }                     
        }

        public void HandleWorldSwitchInputSinglePlayerShortcut()
        {
            // Practice mode has no availability check and leaves DesiredGameMode unchanged.
            if(IsEnterPlanetDialogueActive())
                _guiInputController.ChangeScreenState(GuiScreens.PracticeMode, GuiInputType.Toggle);
        }

        /// <summary>
        /// Does nothing, so this shortcut has no effect in the mothership.
        /// </summary>
        public void HandleWorldSwitchInputSandboxShortcut()
        {
        }

        public  void HandleWorldSwitchInputClassicShortcut()
        {
            if(IsEnterPlanetDialogueActive() && _classicModeAvailability.GetBattleAvailability() == GameModeAvailabilityState.Enabled)
            {
                _desiredGameMode.desiredMode = GameModeType.ClassicMode;
                _guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Toggle);
            }
        }

        /// <summary>
        /// Gate shared by every non-empty handler: pressing a shortcut on any other screen does
        /// nothing.
        /// </summary>
        bool IsEnterPlanetDialogueActive()
        {
            return _guiInputController.GetActiveScreen() == GuiScreens.EnterPlanetDialogue;
        }
    }
}
