/*
 * Disconnects the injected network manager, either at once or after a delay carried by the
 * dependency object. Inject must store the dependency before Execute runs. The dependency is
 * either built from a float or decoded from a byte payload, whose leading single-precision value
 * becomes the delay.
 */
using Svelto.Command;
using Svelto.IoC;

namespace Simulation.Network
{
    sealed class DisconnectFromServerCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        INetworkManager networkManager { get; set; }

        DisconnectFromServerDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            // The as cast leaves _dependency null for any other type, and Execute treats null as
            // no delay.
            _dependency = dependency as DisconnectFromServerDependency;
            return this;
        }

        public void Execute()
        {
            if (networkManager == null)
                return;

            // A delay of zero, a negative delay or one at or below float.Epsilon disconnects
            // immediately rather than scheduling a task.
            if (_dependency != null && _dependency.disconnectDelay > float.Epsilon)
                TaskRunner.Instance.RunWithDelay(DisconnectFromServer, _dependency.disconnectDelay);
            else
                DisconnectFromServer();
        }

        void DisconnectFromServer()
        {
            networkManager.Disconnect();
        }
    }

	internal class DisconnectFromServerDependency : NetworkEvents.NetworkDependency
	{
		public float disconnectDelay;

		public DisconnectFromServerDependency(byte[] data)
			: base(data)
		{
		}

		public DisconnectFromServerDependency(float disconnectDelay)
		{
			this.disconnectDelay = disconnectDelay;
		}

		public override void Deserialise(byte[] data)
		{
			using (var stream = new CustomClasses.ReadWrite.FastBinaryReader(data))
				disconnectDelay = stream.ReadSingle();
		}
	}
}
