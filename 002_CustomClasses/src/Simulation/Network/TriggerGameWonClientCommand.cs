/*
 * Ends a match as a victory by building the victory HUD, playing the victory sound, handing the
 * HUD's animation to ExitOnAnimationEnd and reporting the battle end with true.
 */
namespace Simulation.Network
{
    using CustomClasses;

    using Fabric;


    using UnityEngine;

    internal class TriggerGameWonClientCommand : TriggerGameEndClientCommandBase
    {
        #region AbstractCommand

        protected override BattleOutcome GetOutcome()
        {
            return BattleOutcome.Victory;
        }

        protected override void OnExecute()
        {
            // The GUI is started before the battle end is dispatched.
            PlayGUI();

            battleEndReporter.Dispatch(true);
        }

        #endregion

        protected override void PlayGUI()
        {
            var hudVictory = gameObjectFactory.Build("HUD_Victory");

            EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_PlayerVictory", EventAction.PlaySound);

            ExitOnAnimationEnd(hudVictory.GetComponent<Animation>());
        }
    }
}
