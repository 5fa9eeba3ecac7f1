using Svelto.IoC;
using Svelto.ServiceLayer;

namespace Mothership
{
    /// <summary>
    /// Changes to the garage bays from the garage screen: switching to another bay, which builds
    /// its robot in the mothership, and renaming the current bay's robot.
    /// </summary>
    internal sealed class GarageSlotEdit
    {
        [Inject(true)] internal IServiceRequestFactory serviceFactory { private get; set; }
        [Inject(true)] internal IContainer container { private get; set; }

        bool _switching;

        /// <summary>
        /// True while a bay switch is waiting for the server or its robot is being built.
        /// </summary>
        public bool Busy
        {
            get { return _switching || container.Build<GaragePresenter>().isBuildingRobot; }
        }

        public void SwitchSlot(uint slotId)
        {
            GaragePresenter garage = container.Build<GaragePresenter>();
            if (slotId == garage.currentGarageSlot || garage.isLoading)
                return;

            // The robot left in the mothership is saved to its bay first.
            _switching = true;
            container.Build<AutoSaveController>().SaveNow(() => serviceFactory.Create<ISetSelectedRobotRequest, uint>(slotId).SetAnswer(new ServiceAnswer<uint>(selectedSlot =>
            {
                _switching = false;
                garage.SetGarageSlotSilent(selectedSlot);
                garage.RefreshCurrentGarageSlot();
                garage.LoadAndBuildRobotInMothership();
            }, behaviour =>
            {
                _switching = false;
                ErrorWindow.ShowStandardErrorWindow(behaviour);
            })).Execute());
        }

        public void SetCurrentSlotName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;

            GaragePresenter garage = container.Build<GaragePresenter>();
            serviceFactory.Create<ISetRobotNameRequest, SetRobotNameDependency>(new SetRobotNameDependency(garage.currentGarageSlot, name))
                .SetAnswer(new ServiceAnswer<string>(garage.SetCurrentName, ErrorWindow.ShowStandardErrorWindow))
                .Execute();
        }
    }
}
