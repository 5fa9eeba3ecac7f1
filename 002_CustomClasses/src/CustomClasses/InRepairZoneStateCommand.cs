/*
 * Command carrying an InRepairZoneStateDependency: Inject stores it and must run first; Execute
 * then hands its state and zone id to the repair zone manager, and its state and heal rate to the
 * repair zone healing manager.
 */
using CustomClasses.Simulation;
using Svelto.Command;
using Svelto.IoC;

namespace CustomClasses
{
    sealed class InRepairZoneStateCommand : ICommand, IInjectableCommand
    {
        InRepairZoneStateDependency _dependency;
        
        [Inject(true)]
        RepairZoneManager repairZoneManager { get; set; }

        [Inject(true)]
        RepairZoneHealingManager repairZoneHealingManager { get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as InRepairZoneStateDependency;
            return this;
        }

        public void Execute()
        {
            repairZoneManager.SetState(_dependency.state, _dependency.zoneId);
            repairZoneHealingManager.SetInRepairZoneState(_dependency.state);
            repairZoneHealingManager.SetHealRate(_dependency.hps);
        }
    }
}
