using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface IRetrieveGameTierRequest : IServiceRequest, IAnswerOnComplete<uint>
    {
    }
}
