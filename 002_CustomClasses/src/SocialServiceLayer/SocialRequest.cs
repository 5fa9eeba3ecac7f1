// Stands in for the social server's requests: a request waits for the signed-in session, as the social event room does, then answers that no social server is reachable.
using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    abstract class SocialRequest<TResult> : IServiceRequest, IAnswerOnComplete<TResult>
    {
        readonly SocialStringCode _errorCode;
        IServiceAnswer<TResult> _answer;

        protected SocialRequest(SocialStringCode errorCode)
        {
            _errorCode = errorCode;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<TResult> answer)
        {
            _answer = answer;
            return this;
        }

        public void Execute()
        {
            PlayerIOUtility.Instance.WaitForClientToBeReady(client =>
            {
                if (_answer != null && _answer.failed != null)
                    _answer.failed(new SocialServiceBehaviour(_errorCode) { ReasonCode = SocialReasonCode.UNEXPECTED_ERROR, serverReason = "No social server is available" });
            });
        }
    }
}
