/*
 * Client command that sends a weapon fire effect to the server reliably; Inject must supply the
 * dependency before Execute runs.
 */
using Svelto.Command;
using Svelto.IoC;

internal sealed class WeaponFireEffectClientCommand : ICommand, IInjectableCommand
{
    private WeaponFireEffectDependency _dependency;

    [Inject(true)]
    public INetworkEventManagerClient eventManagerClient { private get; set; }

    [Inject(true)]
    public NetworkMachineManager machineManager { private get; set; }

    public ICommand Inject<T>(T dependency)
    {
        // The `as` cast leaves the field null for any other type, and Execute then sends that
        // null.
        _dependency = dependency as WeaponFireEffectDependency;
        return this;
    }

    public void Execute()
    {
        eventManagerClient.SendEventToServer(NetworkEvents.NetworkEvent.FireWeaponEffect,
                                             _dependency, 
                                             Riptide.MessageSendMode.reliable);
    }

}
