/*
 * Ends a battle as a draw. It reports Draw as the replay outcome and reuses the defeat HUD,
 * recoloured to white and relabelled "DRAW". It then plays two sound events and hands over to the
 * base class's animation-driven exit. After the HUD is built, false is dispatched to the battle
 * end reporter.
 */
using CustomClasses;
using Fabric;
using UnityEngine;

namespace Simulation.Network
{
    internal class TriggerGameDrawClientCommand : TriggerGameEndClientCommandBase
    {
		protected override CustomClasses.BattleOutcome GetOutcome()
		{
            return CustomClasses.BattleOutcome.Draw;
		}

		protected override void OnExecute()
		{
			PlayGUI();

			battleEndReporter.Dispatch(false);
		}

		protected override void PlayGUI()
		{
			var rootObject = gameObjectFactory.Build("HUD_DEFEAT");

			var uiWidgets = rootObject.transform.GetComponentsInChildren<UIWidget>();
			foreach (var item in uiWidgets)
			{
				if (item.gameObject.name == "Label defeated" ||
					item.gameObject.name == "panel line" ||
					item.gameObject.name == "panel line 2")
				{
                    item.color = Color.white;
					// Alpha starts at zero for these lines and the label, so they are hidden until
					// something raises it.
					item.alpha = 0;
				}
				else if (item.gameObject.name == "panel background hex pattern")
				{
                    item.color = Color.white * 0.2f;
					item.alpha = 0;
				}
			}

			var labels = rootObject.transform.GetComponentsInChildren<UILabel>();
			foreach (var item in labels)
			{
				// Every label under the HUD root is overwritten, so none of the defeat text is
				// shown.
				item.text = "DRAW";
			}
            Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_PlayerDefeated", EventAction.PlaySound);
            Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_base_capture_all_capture_EnemyBase", EventAction.PlaySound);
			// The exit sequence waits for this root animation to stop before it opens the score
			// screen.
			ExitOnAnimationEnd(rootObject.GetComponent<Animation>());
		}
	}
}
