/*
 * Answers with CacheDTO.expectedPlayerList wrapped in a ReadOnlyDictionary, calling succeed only
 * when it is set. Nothing else is reported.
 */
using Svelto.DataStructures;
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    class RetrieveExpectedPlayersListRequest : IServiceRequest, IAnswerOnComplete<ReadOnlyDictionary<string, PlayerDataDependency>>, IRetrieveExpectedPlayersListRequest
    {
        private IServiceAnswer<ReadOnlyDictionary<string, PlayerDataDependency>> _answer;

        /// <summary>
        /// Returns this, so the request can be configured and executed in one chain.
        /// </summary>
        public IServiceRequest SetAnswer(IServiceAnswer<ReadOnlyDictionary<string, PlayerDataDependency>> answer)
        {
            _answer = answer;

            return this;
        }

        public void Execute()
        {
            if (_answer.succeed != null)
                _answer.succeed(new ReadOnlyDictionary<string, PlayerDataDependency>(CacheDTO.expectedPlayerList));
        }
    }
}
