/*
 * Replaces the base purchase with a two-step Steam flow: the buy request returns an order ID, and
 * a second request finalises it before success is shown and the balance is refreshed. BuyItem is
 * inherited, so the base OpenDialogWindow still runs after SetupServiceRequest, building this
 * class's loading dialogue and starting wallet polling.
 */
using Framework.ES;
using Svelto.IoC;
using UnityEngine;
using Svelto.ServiceLayer;

namespace Mothership
{
    internal sealed class GalaxyCashPresenterSteam : GalaxyCashPresenter
    {
        protected override void ProcessOptionSelected()
        {
            _view.StartPurchaseOnSteam();
        }

        protected override void CreateLoadingIcon()
        {
            _loadingIcon = gameObjectFactory.Build("FadeInLoadingDialog") ;
            _loadingIcon.GetComponent<GenericLoadingScreen>().text =
                "TRANSFERING YOU TO STEAM WALLET...\n\nPLEASE MAKE SURE YOUR STEAM OVERLAY IS ENABLED";
        }

        /// <summary>
        /// Separate from the base class's private field of the same name; set after the request is
        /// sent and used only for the analytics call.
        /// </summary>
        private uint _amountBought;

        protected override void SetupServiceRequest(GalaxyCashShopItem galaxyCashShopItem)
        {
            var request = serviceFactory.Create<IBuyGalaxyCashRequestWithSteam>();
            galaxyCashShopItem.currency = _selectedCurrency;
            galaxyCashShopItem.itemname = "Buy " + galaxyCashShopItem.coinamount + " Robocraft Galaxy Cash";
            request.SetAnswer(new ServiceAnswer<BuyGalaxyCashAnswer>(OnBuyWithSteamRequestSucceed, OnRequestFails));
            request.Inject(galaxyCashShopItem);
            request.Execute();

            _amountBought = uint.Parse(galaxyCashShopItem.coinamount);
        }

        private void OnBuyWithSteamRequestSucceed(BuyGalaxyCashAnswer result)
        {
            var request = serviceFactory.Create<IFinaliseSteamTranscationRequest>();
            // Finalising needs the order ID from the first answer; a failure at either step goes
            // through the base OnRequestFails.
            request.Inject(result.orderID);
            request.SetAnswer(new ServiceAnswer(OnSteamTransactionSuccessful, OnRequestFails));
            request.Execute();
        }

        private void OnSteamTransactionSuccessful()
        {
            _view.DisplaySuccess();
            AnalyticsEvent.BI_PurchaseVirtualCurrency(_amountBought);
            // The loading dialogue stays up until the forced balance refresh completes and calls
            // CloseIcon.
            balanceRefresher.ForceBalanceRefresh(CloseIcon);
        }
    }
}
