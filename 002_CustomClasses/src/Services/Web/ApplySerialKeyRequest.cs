/*
 * Sends a serial key in an ApplySerialKey message and turns the reply's float at index 0 and
 * string at index 1 into an ApplySerialKeyAnswer. The key comes from the constructor or from
 * Inject, whichever ran last before Execute.
 */
using Services.Web.Internal;
using Svelto.ServiceLayer;

namespace Services.Web
{
    sealed class ApplySerialKeyRequest : BaseService, IServiceRequest, IAnswerOnComplete<ApplySerialKeyAnswer>, IApplySerialKeyRequest, IServiceRequest<string>
    {

        string _key;

        public ApplySerialKeyRequest(string key):base(StringCode.APPLY_SERIAL_KEY, 0)
        {
            _key = key;
        }

        public ApplySerialKeyRequest() : base(StringCode.APPLY_SERIAL_KEY, 0)
        {

        }

        protected override PlayerIOClient.Message SetupMessage()
        {

            PlayerIOClient.Message mex = PlayerIOClient.Message.Create(WebServices.ApplySerialKey);

            mex.Add(_key);

            return mex;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            // Both values are read during parsing, while delivery waits for the success closure,
            // which also clears the cached garage data response before calling succeed.
            float value = mex.GetFloat(0);
            string promoID = mex.GetString(1);
            ApplySerialKeyAnswer response = new ApplySerialKeyAnswer { value = value, promoID = promoID };

            _onSuccessCallback = delegate ()
            {
                IServiceAnswer<ApplySerialKeyAnswer> answer = _answer as IServiceAnswer<ApplySerialKeyAnswer>;
                if (answer != null && answer.succeed != null)
                {
                    CacheDTO.garageDataResponse = null;
                    answer.succeed(response);
                }
            };
        }

        /// <summary>
        /// Overwrites any key given to the constructor.
        /// </summary>
        public void Inject(string key)
        {
            _key = key;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<ApplySerialKeyAnswer> answer)
        {
            _answer = answer;
            return this;
        }
    }
}
