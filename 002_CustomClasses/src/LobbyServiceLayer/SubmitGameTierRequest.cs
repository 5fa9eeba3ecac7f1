/*
 * A service request that stores a game tier through Inject. On Execute it writes the tier into
 * CacheDTO.gameTier and fires the answer's succeed callback if one is set. SetAnswer returns the
 * request for chaining.
 */
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    class SubmitGameTierRequest : ISubmitGameTierRequest
    {
        uint         _gameTier;
        IServiceAnswer _answer;

        public void Inject(uint dependency)
        {
            _gameTier = dependency;
        }

        public IServiceRequest SetAnswer(IServiceAnswer answer)
        {
            _answer = answer;

            return this;
        }

        /// <summary>
        /// SetAnswer must be called first, since a null _answer throws here.
        /// </summary>
        public void Execute()
        {
            CacheDTO.gameTier = _gameTier;

            _answer.succeed?.Invoke();
        }
    }
}
