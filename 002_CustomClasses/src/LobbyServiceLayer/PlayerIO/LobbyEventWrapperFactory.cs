/*
 * Builds lobby event wrappers and keeps them fed across reconnections without keeping them alive.
 * Create registers a WeakEventFacade with PlayerIOLobby as a reconnect listener. Each time the
 * facade is called with a connection, it hooks the wrapper's OnEvent to that connection's messages
 * and disconnects. Once the wrapper has been collected, the facade unregisters itself instead.
 */
using Svelto.ServiceLayer;
using System;

namespace LobbyServiceLayer.PlayerIO
{
    class LobbyEventWrapperFactory : ILobbyEventWrapperFactory
    {
        class WeakEventFacade
        {
            /// <summary>
            /// The reference is weak because the lobby's listener list holds this facade through
            /// weakAction. A strong reference would keep the wrapper from ever being collected.
            /// </summary>
            private WeakReference _reference;

            internal WeakEventFacade(LobbyEventWrapper eventWrapper)
            {
                _reference = new WeakReference(eventWrapper);
            }

            internal void weakAction(LobbyConnection connection)
            {
                if (_reference.Target != null)
                {
                    //add it again and again for all new connections and reconnections, can't use weak references for observers
                    connection.AddOnMessage((_reference.Target as LobbyEventWrapper).OnEvent);
                    connection.AddOnDisconnect((_reference.Target as LobbyEventWrapper).OnEvent);
                }
                else
                    PlayerIOLobby.Instance.RemoveReconnectListener(weakAction);
            }
        }

        public IServiceEventWrapper Create()
        {
            var eventWrapper = new LobbyEventWrapper();

            WeakEventFacade weakFacade = new WeakEventFacade(eventWrapper);

            // The facade, not the wrapper, is registered, so only the facade is kept alive by the
            // lobby.
            PlayerIOLobby.Instance.AddReconnectListener(weakFacade.weakAction);

            return eventWrapper;
        }
    }
}
