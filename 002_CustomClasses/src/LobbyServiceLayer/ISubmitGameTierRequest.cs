using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface ISubmitGameTierRequest : IServiceRequest, IServiceRequest<uint>, IAnswerOnComplete
    {
    }
}
