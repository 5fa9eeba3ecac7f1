/*
 * Selects a robot by garage slot number, skipping the server call when the cached selection
 * already matches. Either path leaves CacheDTO.currentGarageSlot holding the slot and answers
 * succeed with it, the server path after parsing the reply and the cached path immediately inside
 * Execute.
 */
using Services.Web.Internal;
using Svelto.ServiceLayer;

namespace Services.Web
{
    sealed class SetSelectedRobotRequest : BaseService, ISetSelectedRobotRequest
    {
        uint _dependency;

        public SetSelectedRobotRequest() : base(StringCode.SET_CURRENT_ROBOT) { }

        public void Inject(uint dependency)
        {
            _dependency = dependency;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<uint> answer)
        {
            _answer = answer;
            return this;
        }

        public override void Execute()
        {
            // E.g. cached {3} and request 3 completes locally; a null cache or cached {2} sends
            // SetCurrentRobot.
            if (CacheDTO.currentGarageSlot == null || CacheDTO.currentGarageSlot[0] != _dependency)
                base.Execute();
            else
            {
                TaskComplete();

                if (_onSuccessCallback != null)
                    _onSuccessCallback();
            }
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            var message = PlayerIOClient.Message.Create("SetCurrentRobot");
            message.Add(_dependency);
            return message;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            CacheDTO.currentGarageSlot = new uint[] { _dependency };

            _onSuccessCallback = () => {
                var answer = _answer as IServiceAnswer<uint>;

                if (answer != null && answer.succeed != null)
                    answer.succeed(_dependency);
            };
        }

        /// <summary>
        /// Repeats the ParseData bookkeeping without a reply message, so the local path leaves the
        /// cache and callback in the same state as the server path.
        /// </summary>
        void TaskComplete()
        {
            CacheDTO.currentGarageSlot = new uint[] { _dependency };

            _onSuccessCallback = () => {
                var answer = _answer as IServiceAnswer<uint>;

                if (answer != null && answer.succeed != null)
                    answer.succeed(_dependency);
            };
        }
    }
}
