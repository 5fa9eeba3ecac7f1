/*
 * Buys a premium pack: it sends the pack number and reads back hard currency plus the remaining
 * premium time as days, hours, minutes and seconds. CacheDTO's wallet and premium data are updated
 * at parse time, and the answer receives the balance and time.
 */
using PlayerIOClient;
using System;
using Services.Web.Internal;
using Svelto.ServiceLayer;

namespace Services.Web
{
    sealed class BuyPremiumPackRequest : BaseService, IServiceRequest, IAnswerOnComplete<PremiumPurchaseResponse>, IBuyPremiumPackRequest, IServiceRequest<uint>
    {
        uint packNumber;

        public BuyPremiumPackRequest():base(StringCode.BUY_PREMIUM, 0)
        {
            
        }

        public IServiceRequest SetAnswer(IServiceAnswer<PremiumPurchaseResponse> answer)
        {
            _answer = answer;
            return this;
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            PlayerIOClient.Message mex = PlayerIOClient.Message.Create("BuyPremiumPack");
            mex.Add(packNumber);
            return mex;
        }


        public void Inject(uint pack)
        {
            // The sent number is one above the injected index, so index 0 goes out as 1.
            packNumber = pack + 1;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            // Only hard currency at index 1 is read into the cached wallet array; index 0 of the
            // reply is ignored, and soft currency keeps its cached value. A null cached wallet
            // makes parsing throw.
            uint[] balance = CacheDTO.wallet;
            balance[1] = mex.GetUInt(1);
            CacheDTO.wallet = balance;

            // Values 1, 2, 0, 0 give 26 hours, and any positive result stamps the load time with
            // the current UTC time.
            TimeSpan newPremiumTime = new TimeSpan(mex.GetInt(2), mex.GetInt(3), mex.GetInt(4), mex.GetInt(5));
            CacheDTO.premiumData.premiumTimeLeft = newPremiumTime;
            if (newPremiumTime.TotalSeconds > 0)
                CacheDTO.premiumData.premiumLoadTime = DateTime.UtcNow;
            else
                CacheDTO.premiumData.premiumLoadTime = DateTime.MinValue;

            PremiumPurchaseResponse response = new PremiumPurchaseResponse();
            response.newBalance = balance;
            response.newTime = newPremiumTime;

            _onSuccessCallback = delegate ()
            {
                IServiceAnswer<PremiumPurchaseResponse> answer = _answer as IServiceAnswer<PremiumPurchaseResponse>;
                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(response);
                }
            };
        }
    }
}
