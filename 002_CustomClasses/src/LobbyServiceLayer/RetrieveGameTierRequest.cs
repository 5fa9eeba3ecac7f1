/*
 * Answers with CacheDTO.gameTier through succeed when that callback is set. The tier starts at 1
 * until something assigns it.
 */
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    class RetrieveGameTierRequest : IServiceRequest, IAnswerOnComplete<uint>, IRetrieveGameTierRequest
    {
        private IServiceAnswer<uint> _answer;

        public IServiceRequest SetAnswer(IServiceAnswer<uint> answer)
        {
            _answer = answer;

            return this;
        }

        public void Execute()
        {
            if (_answer.succeed != null && _answer.succeed != null)
                _answer.succeed(CacheDTO.gameTier);
        }
    }
}
