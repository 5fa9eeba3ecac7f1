/*
 * Once dependencies are injected, creates a lobby event wrapper and registers an expected-players
 * listener on it that calls OnInviteReceived.
 */
using LobbyServiceLayer;
using LobbyServiceLayer.EventListeners;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

namespace vr.cube
{
    sealed partial class LobbyPresenter : IInitialize
    {
        [Inject(true)]
        public ILobbyEventWrapperFactory lobbyEventWrapperFactory { private get; set; }

        [Inject(true)]
        public ILobbyEventHandlerFactory lobbyEventHandlerFactory { private get; set; }


        private IServiceEventWrapper _lobbyEventWrapper;

        public void OnDependenciesInjected()
        {
            // The wrapper must exist before RegisterListeners runs, since registration goes
            // through it.
            _lobbyEventWrapper = lobbyEventWrapperFactory.Create();
            RegisterListeners();
        }
        private void RegisterListeners()
        {
                    // The PlayerDataDependency array that the event carries is ignored by the
                    // lambda.
                    _lobbyEventWrapper.AddServiceEventListener(
                        lobbyEventHandlerFactory.Create<ExpectedPlayersEventListener, PlayerDataDependency[]>(
                            (a) => OnInviteReceived()));          
        }
    }
}
