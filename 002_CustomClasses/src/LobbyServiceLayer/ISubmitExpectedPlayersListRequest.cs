using System.Collections.Generic;
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    interface ISubmitExpectedPlayersListRequest : IServiceRequest, IServiceRequest<Dictionary<string, PlayerDataDependency>>
    {
    }
}
