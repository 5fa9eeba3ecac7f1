/*
 * Ends a match as a defeat by building the defeat HUD, playing the defeat sound, handing the HUD's
 * animation to ExitOnAnimationEnd and reporting the battle end with false.
 */
namespace Simulation.Network
{
    using CustomClasses;

    using Fabric;


    using UnityEngine;

    internal class TriggerGameLostClientCommand : TriggerGameEndClientCommandBase
    {
        #region AbstractCommand

        protected override BattleOutcome GetOutcome()
        {
            return BattleOutcome.Defeat;
        }

        protected override void OnExecute()
        {
            // The GUI is started before the battle end is dispatched.
            PlayGUI();

            battleEndReporter.Dispatch(false);
        }
        #endregion

        protected override void PlayGUI()
        {
            var hudDefeat = gameObjectFactory.Build("HUD_DEFEAT");

            EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_PlayerDefeated", EventAction.PlaySound);

            ExitOnAnimationEnd(hudDefeat.GetComponent<Animation>());
        }
    }
}
