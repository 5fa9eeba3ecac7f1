/*
 * Reports a weapon hit on a team base to the server. Execute first records the report with the
 * fire-state sync for TargetType.TeamBase, then sends the FireWeaponAtBase event carrying the same
 * WeaponFireDependency.
 */
using Svelto.Command;
using Svelto.IoC;
using CustomClasses.ReplaySystem;

sealed class FireWeaponAtBaseClientCommand : ICommand, IInjectableCommand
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
        fireStateSync.DamageReportedToServer(_dependency, TargetType.TeamBase);
        eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.FireWeaponAtBase, _dependency, _sendMode);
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
