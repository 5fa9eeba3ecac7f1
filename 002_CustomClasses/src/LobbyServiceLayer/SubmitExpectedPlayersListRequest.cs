/*
 * Inject stores the caller's dictionary. Execute copies its entries into a new dictionary in
 * CacheDTO, so later adds or removes on the caller's dictionary don't reach the cache, though the
 * entry objects are shared.
 */
using System.Collections.Generic;
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    class SubmitExpectedPlayersListRequest : IServiceRequest, ISubmitExpectedPlayersListRequest
    {
        private Dictionary<string, PlayerDataDependency> _expectedPlayerList;

        public void Inject(Dictionary<string, PlayerDataDependency> dependency)
        {
            _expectedPlayerList = dependency;
        }

        public void Execute()
        {
            CacheDTO.expectedPlayerList = new Dictionary<string, PlayerDataDependency>(_expectedPlayerList);
        }
    }
}
