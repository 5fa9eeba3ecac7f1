using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface ILobbyEventWrapper : IServiceEventWrapper
    {
    }
}
