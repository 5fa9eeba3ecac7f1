/*
 * Reports a weapon hit on a fusion tower to the server. Execute first records the report with the
 * fire-state sync for TargetType.FusionTower, then sends the FireWeaponAtTower event carrying the
 * same WeaponFireDependency.
 */
using Svelto.Command;
using Svelto.IoC;
using CustomClasses.ReplaySystem;

sealed class FireWeaponAtTowerClientCommand : ICommand, IInjectableCommand
{
    public ICommand Inject<T>(T dependency)
    {
        // Inject resets the mode to Reliable, so SetSendMode only takes effect when called after
        // Inject and before Execute.
        _sendMode = Riptide.MessageSendMode.Reliable;
        _dependency = dependency as WeaponFireDependency;
        return this;
    }

    public void SetSendMode(Riptide.MessageSendMode sendMode)
    {
        _sendMode = sendMode;
    }

    public void Execute()
    {
        fireStateSync.DamageReportedToServer(_dependency, TargetType.FusionTower);
        eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.FireWeaponAtTower, _dependency, _sendMode);
    }

    #region Private Members
    WeaponFireDependency _dependency;
    Riptide.MessageSendMode _sendMode;
    #endregion

    #region Dependencies
    [Inject(true)]
    public INetworkEventManagerClient eventManagerClient { private get; set; }
    [Inject(true)]
    public Simulation.IWeaponFireStateSync fireStateSync { private get; set; }
    #endregion
}
