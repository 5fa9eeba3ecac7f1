using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface ISubmitFusionTowerModelRequest : IServiceRequest, IServiceRequest<byte[]>, IAnswerOnComplete
    {
    }
}
