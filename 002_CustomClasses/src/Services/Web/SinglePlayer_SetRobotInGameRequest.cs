/*
 * Implements ISetRobotInGameRequest without the server: the float is discarded and Execute answers
 * succeed(true) when an answer with succeed is set.
 */
using Svelto.ServiceLayer;

namespace Services.Web
{
    class SinglePlayer_SetRobotInGameRequest : ISetRobotInGameRequest
    {
        private IServiceAnswer<bool> _answer;

        public void Inject(float dependency) { }

        public IServiceRequest SetAnswer(IServiceAnswer<bool> answer)
        {
            _answer = answer;
            return this;
        }

        public void Execute()
        {
            if (_answer != null && _answer.succeed != null)
            {
                _answer.succeed(true);
            }
        }
    }
}
