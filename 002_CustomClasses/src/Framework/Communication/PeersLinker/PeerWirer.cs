using Framework.Communication.Dispatcher;
using Svelto.Command;

namespace Framework.Communication.PeersLinker
{
    /// <summary>
    /// Wires one peer to others: when the peer dispatches a notification, every listener it has
    /// been linked to runs the command it has for that notification's type, injected with it.
    /// </summary>
    public class PeerWirer
    {
        readonly IPeer _peer;

        public PeerWirer(IPeer peer)
        {
            _peer = peer;
        }

        public void Notifies(PeerWirer destination)
        {
            var dispatcher = _peer as IDispatcherPeer;
            var listener = destination._peer as IListenerPeer;

            if (dispatcher == null || listener == null)
                return;

            dispatcher.notify += notification =>
            {
                ICommand command = listener.CanExecuteCommand(notification.GetType());
                if (command == null)
                    return;

                var injectable = command as IInjectableCommand;
                if (injectable != null)
                    injectable.Inject(notification);

                command.Execute();
            };
        }
    }
}
