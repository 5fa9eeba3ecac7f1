/*
 * Sends a single float to the server under SetRobotInGame and answers succeed(true) once the reply
 * is parsed.
 */
using Svelto.ServiceLayer;

namespace Services.Web
{
    sealed class SetRobotInGameRequest : BaseService, ISetRobotInGameRequest
    {
        float _dependency;

        public SetRobotInGameRequest() : base(StringCode.SET_ROBOT_IN_GAME) { }

        public void Inject(float dependency)
        {
            _dependency = dependency;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<bool> answer)
        {
            _answer = answer;
            return this;
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            PlayerIOClient.Message request = PlayerIOClient.Message.Create("SetRobotInGame");
            request.Add(_dependency);
            return request;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            // Stores the answer as the success callback instead of answering here; no field of the
            // reply message is read.
            _onSuccessCallback = () => {
                var answer = _answer as IServiceAnswer<bool>;

                if (answer != null && answer.succeed != null) 
                    answer.succeed(true);
            };
        }
    }
}
