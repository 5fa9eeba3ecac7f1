/*
 * Client command that forwards a nano beam fire state to the server. Inject stores the state
 * dependency and must run before Execute, which sends that state as the NanoBeamFireState event.
 */
using Riptide;
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    internal sealed class BroadcastNanoBeamStateClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)] 
        public INetworkEventManagerClient networkEventManager { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as NanoBeamStateDependency;
            return this;
        }

        public void Execute()
        {
            MessageSendMode settings = MessageSendMode.Unreliable;
            // Only the first and last shot are sent reliably; states between them go unreliably
            // and may be dropped.
            if (_dependency.firstShot || _dependency.lastShot)
            {
                settings = MessageSendMode.Reliable;
            }
            networkEventManager.SendEventToServer(NetworkEvents.NetworkEvent.NanoBeamFireState, _dependency, settings);
        }

        private NanoBeamStateDependency _dependency;
    }
}
