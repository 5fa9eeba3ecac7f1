/*
 * Command that sends a machine definition to the server as a reliable RegisterNewMachine event.
 * Inject must supply the definition before Execute is called.
 */
using Riptide;
using Svelto.Command;
using Svelto.IoC;

internal sealed class SendMachineToServerClientCommand : ICommand, IInjectableCommand
{
	[Inject]
	public INetworkEventManagerClient networkEventManager { private get; set; }
	MachineDefinitionDependency _dependency;

	public ICommand Inject<T>(T dependency)
	{
		// A dependency of any other type becomes null through the as cast and is then sent as
		// null.
		_dependency = dependency as MachineDefinitionDependency;
		return this;
	}

	public void Execute()
	{
		networkEventManager.SendEventToServer(NetworkEvents.NetworkEvent.RegisterNewMachine, _dependency, MessageSendMode.Reliable);
		Utility.Console.Log("sending machine data to server");
	}
}
