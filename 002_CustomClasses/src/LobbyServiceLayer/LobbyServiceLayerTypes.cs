/*
 * Lobby service contracts: a factory that builds typed lobby event handlers around a callback, a
 * client type, and a load-balancing service that finds lobbies and reports results through
 * callbacks.
 */
using System;

namespace LobbyServiceLayer
{
    internal interface ILobbyEventHandlerFactory
    {
        /// <summary>
        /// The new() and base-class constraints let an implementation construct Handler through its
        /// parameterless constructor and tie it to the callback's argument type.
        /// </summary>
        Handler Create<Handler, CallBackArg>(Action<CallBackArg> callBack) where Handler : LobbyEventListener<CallBackArg>, new();
    }
}

namespace LobbyServiceLayer.PlayerIO
{
    internal enum ClientType
    {
        Player = 0,
        Server = 1,
    }

    internal interface ILoadBalancing
    {
        void FindBestLobby(PlayerIOClient.Client client, string roomType, Action<string, GameModeType> onLobbyFound);
        void GetBestLobbyForPlatoon(PlayerIOClient.Client client, GameModeType lobbyGameType, uint platoonTier, string roomType, Action<string> onComplete, Action<string> onBossLobbyRequired);
        bool RequiresRejoin(string currentLobbyNamee, GameModeType currentLobbyGameMode);
    }
}
