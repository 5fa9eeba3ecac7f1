/*
 * Execute stores the injected byte array in CacheDTO as it is, without copying, then calls succeed
 * when set. Inject and SetAnswer must be called before Execute.
 */
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    class SubmitFusionTowerModelRequest : IServiceRequest, IAnswerOnComplete, ISubmitFusionTowerModelRequest
    {
        private byte[] _fusionTowerModel;
        private IServiceAnswer _answer;

        public void Inject(byte[] dependency)
        {
            _fusionTowerModel = dependency;
        }

        public IServiceRequest SetAnswer(IServiceAnswer answer)
        {
            _answer = answer;

            return this;
        }

        public void Execute()
        {
            CacheDTO.fusionTowerModel = _fusionTowerModel;
            if (_answer.succeed != null)
                _answer.succeed();
        }
    }
}
