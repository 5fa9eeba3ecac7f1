/*
 * A service request that, on Execute, writes the injected team base model bytes into
 * CacheDTO.teamBaseModel and then fires the answer's succeed callback if one is set.
 */
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    class SubmitTeamBaseModelRequest : ISubmitTeamBaseModelRequest
    {
        byte[]             _teamBaseModel;
        IServiceAnswer _answer;

        /// <summary>
        /// Keeps the array reference, not a copy, so later edits by the caller show through
        /// CacheDTO.
        /// </summary>
        public void Inject(byte[] dependency)
        {
            _teamBaseModel = dependency;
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
            CacheDTO.teamBaseModel = _teamBaseModel;

            _answer.succeed?.Invoke();
        }
    }
}
