/*
 * TDM game-won command that plays an extra sound event through the Fabric EventManager, then runs
 * the base GUI handling.
 */
namespace Simulation
{
    using Fabric;
    using Simulation.Network;

    internal sealed class TriggerGameWonClientCommandTDM : TriggerGameWonClientCommand
    {
        protected override void PlayGUI()
        {
            EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_base_capture_all_capture_YourBase", EventAction.PlaySound);
            base.PlayGUI();
        }
    }
}
