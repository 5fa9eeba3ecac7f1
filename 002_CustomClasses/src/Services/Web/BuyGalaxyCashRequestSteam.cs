/*
 * Buys Galaxy Cash through a Steam microtransaction: Execute registers a callback for Steam's
 * authorization response and then sends BuyGCWithExternalMethod through the BaseService pipeline.
 * The server reply itself is not read. The outcome comes from OnSteamApproval, which reports the
 * Steam order ID on approval or hands the ServiceBehaviour to the failed callback otherwise.
 */
using PlayerIOClient;
using UnityEngine;
using Services.Web.Internal;
using Steamworks;
using System.Globalization;
using Svelto.ServiceLayer;

namespace Services.Web
{
    sealed class BuyGalaxyCashRequestSteam : BaseService, IServiceRequest, IServiceRequest<GalaxyCashShopItem>, IAnswerOnComplete<BuyGalaxyCashAnswer>, IBuyGalaxyCashRequestWithSteam
    {
        GalaxyCashShopItem _galaxyCashShopItem;
        Steamworks.Callback<MicroTxnAuthorizationResponse_t> _callback;

        public BuyGalaxyCashRequestSteam()
        {
            // Uses BaseService's parameterless constructor, so this ServiceBehaviour is not linked
            // to InternalExecute and its alternative is not set by the base class.
            _serviceBehaviour = new ServiceBehaviour(StringCode.STEAM_AUTHORIZATION_FAILED, "OK", 0);
        }

        public void Inject(GalaxyCashShopItem dependency)
        {
            _galaxyCashShopItem = dependency;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<BuyGalaxyCashAnswer> answer)
        {
            _answer = answer;
            return this;
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            // The price goes as a string of hundredths: "2.5" parses invariantly to 2.5 and is
            // sent as "250".
            return PlayerIOClient.Message.Create("BuyGCWithExternalMethod",
                                                    (int)_galaxyCashShopItem.paymentMethod,
                                                    _galaxyCashShopItem.steamID.m_SteamID.ToString(),
                                                    _galaxyCashShopItem.coinamount,
                                                    _galaxyCashShopItem.currency,
                                                    (float.Parse(_galaxyCashShopItem.price, CultureInfo.InvariantCulture) * 100.0f).ToString(CultureInfo.InvariantCulture),
                                                    _galaxyCashShopItem.itemname,
                                                    _galaxyCashShopItem.itemID);
        }

        public override void Execute()
        {
            // Registered before sending so the authorization response can be caught whenever Steam
            // delivers it.
            _callback = Steamworks.Callback<MicroTxnAuthorizationResponse_t>.Create(OnSteamApproval);
            base.Execute();
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
        }

        void OnSteamApproval(MicroTxnAuthorizationResponse_t param)
        {
            // Unregistered first so each Execute handles a single response.
            _callback.Unregister();

            if (param.m_bAuthorized == 1)
            {
                IServiceAnswer<BuyGalaxyCashAnswer> answer = _answer as IServiceAnswer<BuyGalaxyCashAnswer>;
                if (answer != null && answer.succeed != null)
                {
                    BuyGalaxyCashAnswer buyAnswer = new BuyGalaxyCashAnswer();
                    buyAnswer.orderID = param.m_ulOrderID;

                    answer.succeed(buyAnswer);
                }
            }
            else
            {
                // A denial goes straight to the failed callback on the calling thread, bypassing
                // BaseService's logging and main-thread dispatch.
                if (_answer != null && _answer.failed != null)
                {
                    _answer.failed(_serviceBehaviour);
                }
            }
        }
    }
}
