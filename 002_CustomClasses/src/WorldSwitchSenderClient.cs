/*
 * On a world-switch press, tells the server this client is unregistering, then removes itself from
 * the entity system context.
 */
using Framework.ES;
using Svelto.IoC;

internal sealed class WorldSwitchSenderClient : IComponent, IInputComponent, IHandleWorldSwitchInput
{
    [Inject(true)]
    public INetworkEventManagerClient networkEventManager { private get; set; }

    [Inject(true)]
    public IEntitySystemContext root { private get; set; }

    public void HandleWorldSwitchInput(bool buttonDown)
    {
        // Releasing the button (false) does nothing.
        if (buttonDown)
        {
            networkEventManager.SendEventToServer(NetworkEvents.NetworkEvent.ClientUnregistered, new NetworkEvents.NetworkDependency(), Riptide.MessageSendMode.Reliable);
            root.RemoveComponent(this);
        }
    }
}
