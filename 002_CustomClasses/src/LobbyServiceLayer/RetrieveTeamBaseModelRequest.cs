/*
 * Answers with a fresh copy of the cached team base model bytes, so edits to the returned array
 * don't reach the cache.
 */
using Svelto.ServiceLayer;
using System;

namespace LobbyServiceLayer
{
    class RetrieveTeamBaseModelRequest : IServiceRequest, IAnswerOnComplete<byte[]>, IRetrieveTeamBaseModelRequest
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
                // Copies only when succeed is set, at the full length of the cached array.
                var data = new byte[CacheDTO.teamBaseModel.Length];
                Array.Copy(CacheDTO.teamBaseModel, data, CacheDTO.teamBaseModel.Length);
                if (_answer.succeed != null)
                    _answer.succeed(data);
            }
        }
    }
}
