/*
 * Asks the server for blink ability settings and delivers them as BlinkData. The reply counts as
 * active only when it holds more than one value. An inactive reply passes on the defaults: force
 * multiplier 0, cooldown 20 and charge time 3.2. ParseData only prepares _onSuccessCallback, which
 * answers first and then completes the task.
 */
using System;
using PlayerIOClient;
using Svelto.Tasks;
using Services.Web.Internal;

namespace Svelto.ServiceLayer
{
    internal sealed class LoadARBlinkAvailabilityRequest : Services.Web.BaseService, IServiceRequest, ILoadARBlinkAvailabilityRequest
    {
        public new bool isDone { get; private set; }

        public new float progress { get; private set; }

        private Action<bool> _onComplete;

        public LoadARBlinkAvailabilityRequest() : base(StringCode.AR_BLINK_ERROR) { }

        public IAbstractTask OnComplete(Action<bool> action)
        {
            _onComplete += action;

            return this;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<BlinkData> answer)
        {
            _answer = answer;

            return this;
        }

        protected override Message SetupMessage()
        {
            return Message.Create(WebServices.LoadARBlinkAvailability);
        }

        protected override void ParseData(Message mex)
        {
            Utility.Console.Log("Parse ARBlink data");

            bool isActive = mex.Count > 1;
            float forceMult = 0.0f;
            float cooldownTime = 20.0f;
            float chargeTime = 3.2f;

            if (isActive)
            {
                uint index = 0;
                forceMult = mex.GetFloat(index++);
                cooldownTime = mex.GetFloat(index++);
                
                // chargeTime is read from index 2 only when Count - 1 > 2, which means at least
                // four values. With Count 4 it is read; with Count 3 the default 3.2 stays and a
                // warning is logged.
                if (mex.Count - 1 > 2)
                {
                    chargeTime = mex.GetFloat(index++);
                }
                else
                {
                    Utility.Console.LogWarning("chargeTime not present in ARBlink data message");
                }
            }

            // The closure captures the parsed locals, so BlinkData is built from them when the
            // callback runs.
            _onSuccessCallback = () =>
            {
                var answer = _answer as IServiceAnswer<BlinkData>;
                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(new BlinkData(isActive, forceMult, cooldownTime, chargeTime));
                }

                TaskComplete();
            };
        }

        private void TaskComplete()
        {
            isDone = true;
            progress = 1;

            if (_onComplete != null)
            {
                _onComplete(true);
            }
        }
    }
}
