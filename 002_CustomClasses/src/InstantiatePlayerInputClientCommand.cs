/*
 * Command that asks the server to create player input for this client. It reliably sends an event
 * with an empty payload, then marks the data sender as initialized.
 */
using Svelto.Command;
using Svelto.IoC;
using Riptide;

internal sealed class InstantiatePlayerInputClientCommand : ICommand
{
    DataSenderClientUnity _dataSenderUnity;

    [Inject(true)]
    public INetworkEventManagerClient networkEventManager { private get; set; }

    public InstantiatePlayerInputClientCommand
    (
        DataSenderClientUnity dataSenderUnity
    ) : base()
    {
        _dataSenderUnity = dataSenderUnity;
    }

    public void Execute()
    {
        InstantiatePlayerInputDependency d = new InstantiatePlayerInputDependency();

        networkEventManager.SendEventToServer
        (
            NetworkEvents.NetworkEvent.InstantiatePlayerInput,
            d,
            MessageSendMode.Reliable
	    );

        // Set only after the send call has returned.
        _dataSenderUnity.initialized = true;
    }
}
