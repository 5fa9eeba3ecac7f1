using Svelto.DataStructures;
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface IRetrieveExpectedPlayersListRequest : IServiceRequest, IAnswerOnComplete<ReadOnlyDictionary<string, PlayerDataDependency>>
    {
    }
}
