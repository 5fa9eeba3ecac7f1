/*
 * The constructor registers which concrete request class the base factory builds for each request
 * interface. Three-argument relations also name a dependency type, matching what that submit
 * request's Inject takes (a player dictionary, a byte array or a tier). Two-argument relations
 * name none.
 */
using System.Collections.Generic;
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    class LobbyRequestFactory : ServiceRequestFactory, ILobbyRequestFactory
    {
        public LobbyRequestFactory()
        {
            AddRelation<ISubmitExpectedPlayersListRequest, SubmitExpectedPlayersListRequest, Dictionary<string, PlayerDataDependency>>();
            AddRelation<IRetrieveExpectedPlayersListRequest, RetrieveExpectedPlayersListRequest>();
            AddRelation<ISubmitTeamBaseModelRequest, SubmitTeamBaseModelRequest, byte[]>();
            AddRelation<ISubmitFusionTowerModelRequest, SubmitFusionTowerModelRequest, byte[]>();
            AddRelation<IRetrieveTeamBaseModelRequest, RetrieveTeamBaseModelRequest>();
            AddRelation<IRetrieveFusionTowerModelRequest, RetrieveFusionTowerModelRequest>();
            AddRelation<ISubmitGameTierRequest, SubmitGameTierRequest, uint>();
            AddRelation<IRetrieveGameTierRequest, RetrieveGameTierRequest>();
        }
    }
}
