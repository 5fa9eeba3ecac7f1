/*
 * Starts a Galaxy Cash purchase outside the BaseService pipeline: once the PlayerIO client is
 * ready, it asks PayVault for buy-coins info from PayPal or SuperRewards and opens the returned
 * URL in the browser. Only failures are reported back, marshalled to the main thread and passed to
 * ServiceBehaviour.Failed without retry; nothing signals success to the caller.
 */
using Svelto.ServiceLayer;
using System.Collections.Generic;
using System;

namespace Services.Web
{
    class BuyGalaxyCashRequest : IServiceRequest, IAnswerOnFail, IServiceRequest<GalaxyCashShopItem>, IBuyGalaxyCashRequest
    {
        IServiceFailedAnswer _answer;
        ServiceBehaviour _serviceBehaviour;
        GalaxyCashShopItem _galaxyCashShopItem;

        public BuyGalaxyCashRequest()
        {
            _serviceBehaviour = new ServiceBehaviour(StringCode.BUY_GC, "Cancel", 0);
        }


        public IServiceRequest SetAnswer(IServiceFailedAnswer answer)
        {
            _answer = answer;
            return this;
        }


        /// <summary>
        /// Must run before Execute, since StartCatalogLoad reads the item when the client becomes
        /// ready.
        /// </summary>
        public void Inject(GalaxyCashShopItem dependency)
        {
            _galaxyCashShopItem = dependency;
        }


        public void Execute()
        {
            PlayerIOUtility.Instance.WaitForClientToBeReady(StartCatalogLoad);
        }

        void StartCatalogLoad(PlayerIOClient.Client client)
        {
            Dictionary<string, string> options = new Dictionary<string, string>
            {
                { "coinamount", _galaxyCashShopItem.coinamount },
                { "currency", _galaxyCashShopItem.currency },
                { "item_name", _galaxyCashShopItem.itemname },
				{ "amountdesc", _galaxyCashShopItem.itemname }
            };

            // The sandbox option is added only when ServEnv exists and its UserMode value is
            // exactly "Dev".
            if (ServEnv.Exists() && ServEnv.TryGetValue("UserMode", out string mode))
            {
                if (mode == "Dev")
                {
                    options["sandbox"] = "true";
                }
            }

            // Every payment method other than PAYPAL goes to SuperRewards, and the success handler
            // reads the URL key matching the same choice; the SuperRewards URL gets "&hoffers=1"
            // appended.
            client.PayVault.GetBuyCoinsInfo(
                _galaxyCashShopItem.paymentMethod != PaymentMethodCode.PAYPAL ? "superrewards" : "paypal",
                options,
				delegate (Dictionary<string, string> info)
				{
                    if (_galaxyCashShopItem.paymentMethod == PaymentMethodCode.PAYPAL)
                        UnityEngine.Application.OpenURL(info["paypalurl"]);
                    else
                        UnityEngine.Application.OpenURL(info["superrewardsurl"] + "&hoffers=1");
				},
				delegate (PlayerIOClient.PlayerIOError e)
				{
					OnFailed(e);
				}
			);
        }

        void OnFailed(Exception e)
        {
            MainThreadCaller.Instance.PushAction(delegate ()
            {
                Utility.Console.LogError("BuyGalaxyCashRequest Error: " + e.Message);
                Utility.Console.LogError("stack: " + e.StackTrace);

                _serviceBehaviour.Failed(e, _answer, false);
            });
        }
    }
}
