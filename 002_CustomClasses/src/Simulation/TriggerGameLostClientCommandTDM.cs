/*
 * TDM game-lost command that plays an extra sound event through the Fabric EventManager, then runs
 * the base GUI handling.
 */
namespace Simulation
{
    using Fabric;
    using Simulation.Network;

    internal sealed class TriggerGameLostClientCommandTDM : TriggerGameLostClientCommand
    {
        protected override void PlayGUI()
        {
            EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_base_capture_all_capture_EnemyBase", EventAction.PlaySound);
            base.PlayGUI();
        }
    }
}
