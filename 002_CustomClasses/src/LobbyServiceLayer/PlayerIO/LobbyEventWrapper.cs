/*
 * This part of LobbyEventWrapper provides ILobbyEventWrapper's listener registration. Both methods
 * return without using the listener.
 */
using PlayerIOClient;
using Svelto.ServiceLayer;

namespace LobbyServiceLayer.PlayerIO
{
    partial class LobbyEventWrapper : ILobbyEventWrapper
    {
        public void AddServiceEventListener(IServiceEventListener listener)
        { }

        public void RemoveServiceEventListener(IServiceEventListener listener)
        { }
    }
}
