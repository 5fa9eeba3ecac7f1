using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface ILobbyEventWrapperFactory
    {
        IServiceEventWrapper Create();
    }
}
