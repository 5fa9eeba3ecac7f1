/*
 * Answers with a fresh copy of the cached fusion tower model bytes, so a caller that edits the
 * array leaves the cache unchanged.
 */
using Svelto.ServiceLayer;
using System;

namespace LobbyServiceLayer
{
    class RetrieveFusionTowerModelRequest : IServiceRequest, IAnswerOnComplete<byte[]>, IRetrieveFusionTowerModelRequest
    {
        private IServiceAnswer<byte[]> _answer;

        public IServiceRequest SetAnswer(IServiceAnswer<byte[]> answer)
        {
            _answer = answer;

            return this;
        }

        public void Execute()
        {
            if (_answer.succeed != null)
            {
                // The copy is made only when a succeed callback exists, and its length equals the
                // cached array's.
                var data = new byte[CacheDTO.fusionTowerModel.Length];
                Array.Copy(CacheDTO.fusionTowerModel, data, CacheDTO.fusionTowerModel.Length);
                if (_answer.succeed != null)
                    _answer.succeed(data);
            }
        }
    }
}
