/*
 * Sends the injected promo code in an ApplyPromoCode message and, on a matching reply, reports
 * success without reading any reply values.
 */
using Services.Web.Internal;
using Svelto.ServiceLayer;


namespace Services.Web
{
	sealed class ApplyPromoCodeRequest:BaseService, IServiceRequest, IAnswerOnComplete, IApplyPromoCodeRequest, IServiceRequest<string>
	{

         string _promoCode;

         public ApplyPromoCodeRequest():base(StringCode.APPLY_PROMO_CODE, 0)
        {
            
        }
        protected override PlayerIOClient.Message SetupMessage()
        {

            PlayerIOClient.Message mex = PlayerIOClient.Message.Create(WebServices.ApplyPromoCode);

            mex.Add(_promoCode);

            return mex;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            _onSuccessCallback = delegate ()
            {
                 IServiceAnswer answer = _answer as IServiceAnswer;
                if (answer != null && answer.succeed != null)
                {
                    // Drops the cached garage data response just before the untyped succeed
                    // callback runs; the cache is left alone when no answer or callback is set.
                    CacheDTO.garageDataResponse = null;
                    answer.succeed();
                }
            };
        }


        /// <summary>
        /// Must be called before Execute, as SetupMessage adds whatever _promoCode holds at that
        /// moment.
        /// </summary>
        public void Inject(string promoCode)
        {
            _promoCode = promoCode;
        }


        public IServiceRequest SetAnswer(IServiceAnswer answer)
        {
            _answer = answer;
            return this;
        }
    }
}
