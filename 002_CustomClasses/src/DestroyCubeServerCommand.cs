/*
 * Command with three injected managers. Inject ignores its argument and returns the command
 * itself, and Execute has an empty body.
 */
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

internal sealed class DestroyCubeServerCommand : ICommand, IInjectableCommand
{
    [Inject(true)]
    public NetworkMachineManager machineManager { private get; set; }
    [Inject(true)]
    public DestructionManager destructionManager { private get; set; }
    [Inject(true)]
    public ICommandFactory commandFactory { private get; set; }

    public ICommand Inject<T>(T dependency)
    {
        return this;
    }

    public void Execute()
    {
    }
}
