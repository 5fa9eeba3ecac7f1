using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface ISubmitTeamBaseModelRequest : IServiceRequest, IServiceRequest<byte[]>, IAnswerOnComplete
    {
    }
}
