using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface ILobbyRequestFactory : IServiceRequestFactory
    {
    }
}
