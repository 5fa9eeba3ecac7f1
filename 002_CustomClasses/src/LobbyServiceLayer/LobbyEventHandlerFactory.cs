/*
 * Builds a listener of the requested type with its parameterless constructor and binds the given
 * callback before returning it.
 */
using System;

namespace LobbyServiceLayer
{
    class LobbyEventHandlerFactory : ILobbyEventHandlerFactory
    {
        public Handler Create<Handler,CallBackArg>(Action<CallBackArg> callBack)
            where Handler: LobbyEventListener<CallBackArg>, new()
        {
            Handler handler = new Handler();
            handler.SetCallBack(callBack);

            return handler;
        }
    }
}
