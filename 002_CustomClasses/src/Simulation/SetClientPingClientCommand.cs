using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// The server has answered one of this client's pings: the time since the request was sent is
    /// the round trip, handed in milliseconds to the updaters of the remote machines.
    /// </summary>
    internal sealed class SetClientPingClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        public MachineTimeManager machineTimeManager { private get; set; }

        private RequestPingDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as RequestPingDependency;
            return this;
        }

        public void Execute()
        {
            float ping = (NetworkTime.FloatTime - _dependency.timeStamp) * 1000f;
            if (ping >= 0f)
                machineTimeManager.SetPing(ping);
        }
    }
}
