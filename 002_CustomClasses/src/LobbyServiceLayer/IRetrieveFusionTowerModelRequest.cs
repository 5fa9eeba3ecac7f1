using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface IRetrieveFusionTowerModelRequest : IServiceRequest, IAnswerOnComplete<byte[]>
    {
    }
}
