using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface IRetrieveTeamBaseModelRequest : IServiceRequest, IAnswerOnComplete<byte[]>
    {
    }
}
