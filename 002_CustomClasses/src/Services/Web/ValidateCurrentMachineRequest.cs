/*
 * Asks the server to validate the current robot with an empty ValidateRobot message and answers
 * with ValidateCurrentMachineData built from the reply.
 */
using Svelto.ServiceLayer;

namespace Services.Web
{
    sealed class ValidateCurrentMachineRequest : BaseService, IValidateCurrentMachineRequest
    {
        private bool _validRobot;
        private int _bayNum;
        private int _reason;

        public ValidateCurrentMachineRequest() : base(StringCode.VALIDATE_ROBOT) { }

        public IServiceRequest SetAnswer(IServiceAnswer<ValidateCurrentMachineData> answer)
        {
            _answer = answer;
            return this;
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            return PlayerIOClient.Message.Create("ValidateRobot");
        }

        /// <summary>
        /// Does nothing when no answer or succeed callback is set.
        /// </summary>
        private void OnParseSuccess(IServiceAnswer<ValidateCurrentMachineData> answer)
        {
            if (answer != null && answer.succeed != null)
                answer.succeed(new ValidateCurrentMachineData(_validRobot, _bayNum, _reason));
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            // Reply positions are fixed: 0 is the validity flag, 1 the bay number, 2 the reason
            // code; they are kept in fields until the callback builds the answer.
            _validRobot = mex.GetBoolean(0);
            _bayNum = mex.GetInt(1);
            _reason = mex.GetInt(2);

            _onSuccessCallback = () =>
            {
                var answer = _answer as IServiceAnswer<ValidateCurrentMachineData>;
                OnParseSuccess(answer);
            };
        }
    }
}
