using Services.Web;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// Buying a new garage bay, in galaxy cash or robot points: the price is checked against the
    /// wallet, the player confirms, then the purchase is sent and the garage reloaded.
    /// </summary>
    internal sealed class GarageSlotPurchase : IInitialize
    {
        [Inject(true)] internal IServiceRequestFactory serviceFactory { private get; set; }
        [Inject(true)] internal IWallet wallet { private get; set; }
        [Inject(true)] internal IContainer container { private get; set; }

        uint _robotPoints;
        uint _galaxyCash;
        uint _price;
        bool _useRobopoints;
        bool _purchasePending;

        public void OnDependenciesInjected()
        {
            wallet.AddWalletChangedListener(OnWalletChanged);
        }

        public void StartGarageSlotPurchase(bool useRobopoints)
        {
            _useRobopoints = useRobopoints;
            serviceFactory.Create<ILoadGarageSlotCostRequest>().SetAnswer(new ServiceAnswer<GarageSlotCostAnswer>(cost =>
            {
                GarageView view = Object.FindObjectOfType<GarageView>();
                if (view == null)
                    return;

                _price = useRobopoints ? cost.costRP : cost.costGC;
                uint balance = useRobopoints ? _robotPoints : _galaxyCash;
                if (balance < _price)
                {
                    view.ShowNotEnoughMoneyDialog(useRobopoints);
                    return;
                }

                _purchasePending = true;
                view.ShowConfirmationDialog(_price, useRobopoints);
            }, ErrorWindow.ShowStandardErrorWindow)).Execute();
        }

        public void SendPurchaseRequest()
        {
            if (!_purchasePending)
                return;
            _purchasePending = false;
            CloseConfirmation();

            IBuyGarageSlotRequest request = serviceFactory.Create<IBuyGarageSlotRequest>();
            if (_useRobopoints)
                request.UseRobopointMethod();
            request.SetAnswer(new ServiceAnswer<BuyGarageSlotResponse>(OnPurchased, ErrorWindow.ShowStandardErrorWindow)).Execute();
        }

        public void CancelPurchase()
        {
            _purchasePending = false;
            CloseConfirmation();
        }

        public void CloseNotEnoughMoney()
        {
            GarageView view = Object.FindObjectOfType<GarageView>();
            if (view != null)
                view.CloseNotEnoughMoneyDialog();
        }

        void OnPurchased(BuyGarageSlotResponse response)
        {
            if (!_useRobopoints)
                AnalyticsEvent.BI_PurchaseGarageSlot(_price);

            wallet.RefreshBalance();
            container.Build<GaragePresenter>().RefreshGarageData(() => { });
        }

        void CloseConfirmation()
        {
            GarageView view = Object.FindObjectOfType<GarageView>();
            if (view != null)
                view.CloseConfirmationDialog();
        }

        /// <summary>
        /// The wallet reports soft currency (robot points) first, then hard currency (galaxy cash).
        /// </summary>
        void OnWalletChanged(uint robotPoints, uint galaxyCash)
        {
            _robotPoints = robotPoints;
            _galaxyCash = galaxyCash;
        }
    }
}
