/*
 * Command that forwards one player-input dependency to the server input receiver.
 */
using Simulation;
using Svelto.Command;
using Svelto.IoC;

internal sealed class ReceivePlayerInputServerCommand : ICommand, IInjectableCommand
{
    public InputReceiverServer inputReceiverServer { private get; set; }

    public ICommand Inject<T>(T dependency)
    {
        // The as cast gives null for any other type, and that null is what Execute passes on.
        _dependency = dependency as PlayerInputChangedDependency;
        return this;
    }

    public void Execute()
    {
        inputReceiverServer.ReceiveInput(_dependency);
    }

    private PlayerInputChangedDependency _dependency;
}
