using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// Sends a hit on another robot to the server, after reporting the damage to the fire-state
    /// sync.
    /// </summary>
    internal sealed class WeaponFireClientCommand : ICommand, IInjectableCommand
    {
        public ICommand Inject<T>(T dependency)
        {
            // Send mode goes back to Reliable on every Inject, so SetSendMode must follow it.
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
            fireStateSync.DamageReportedToServer(_dependency, TargetType.Player);
            eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.FireWeaponAtPlayer, _dependency, _sendMode);
        }

        [Inject(true)]
        public INetworkEventManagerClient eventManagerClient { private get; set; }
        [Inject(true)]
        public IWeaponFireStateSync fireStateSync { private get; set; }

        WeaponFireDependency _dependency;
        Riptide.MessageSendMode _sendMode;
    }
}
