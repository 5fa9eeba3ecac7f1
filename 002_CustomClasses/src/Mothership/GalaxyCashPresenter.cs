/*
 * Runs the currency shop screen. A view registered through SetView is hidden and filled with entry
 * points loaded by a service request in the selected currency. A purchase sends a buy request and
 * marks the expected wallet amount on the balance refresher. It then shows a loading object and
 * polls the wallet until the payment arrives or times out, limiting shortcuts to Esc while it
 * waits. Hiding the screen during a purchase cancels the wait instead of closing the screen, and
 * protected virtual steps let a subclass replace the purchase flow and loading object.
 */
using System;
using Framework.ES;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

namespace Mothership
{
    internal class GalaxyCashPresenter : IComponent, IGalaxyCashPresenter, IGUIDisplay
    {
        public event Action OnShowGalaxyShop = delegate { };
        
        protected IGalaxyCashATMView _view;
        /// <summary>
        /// Code sent with purchases and passed to the view; the View field holds the symbol shown.
        /// Both stay on US dollars until SetCurrency runs.
        /// </summary>
        protected string _selectedCurrency = "USD";
        protected string _selectedCurrencyView = "$";
        protected GameObject _loadingIcon;

        /// <summary>
        /// Coin amount of the purchase in progress, compared with the amount the wallet poll
        /// reports.
        /// </summary>
        private uint _amountBought;

        [Inject(Optional = true)]
        public IServiceRequestFactory serviceFactory { protected get; set; }

        [Inject(Optional = true)]
        public BalanceRefresher balanceRefresher { protected get; set; }

        [Inject(Optional = true)]
        internal GUIInputController guiInputController { private get; set; }

        [Inject(Optional = true)]
        public IGameObjectFactory gameObjectFactory { protected get; set; }

        public GuiScreens screenType { get { return GuiScreens.GalaxyCash; } }
        public TopBarStyle topBarStyle { get { return TopBarStyle.FullScreenInterface; } }
        public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyGUINoSwitching; } }
        public bool isScreenBlurred { get { return true; } }

        public void SetView(IGalaxyCashATMView view)
        {
            // Hides before RefreshView so the view stays hidden while entry points load; only Show
            // makes it visible.
            _view = view;
            Hide();
            RefreshView();
        }

        public void OptionSelected()
        {
            ProcessOptionSelected();
        }

        public void SetCurrency(RealMoneyCurrency currency)
        {
            // Unlisted currencies keep the previous code and symbol, but the view is still
            // reloaded.
            switch (currency)
            {
                case RealMoneyCurrency.USD:
                    _selectedCurrency = "USD";
                    _selectedCurrencyView = "$";
                    break;
                case RealMoneyCurrency.EUR:
                    _selectedCurrency = "EUR";
                    _selectedCurrencyView = "E";
                    break;
                case RealMoneyCurrency.GBP:
                    _selectedCurrency = "GBP";
                    _selectedCurrencyView = "£";
                    break;
                case RealMoneyCurrency.RUB:
                    _selectedCurrency = "RUB";
                    _selectedCurrencyView = "p";
                    break;
                case RealMoneyCurrency.YEN:
                    _selectedCurrency = "JPY";
                    _selectedCurrencyView = "¥";
                    break;
                case RealMoneyCurrency.PLN:
                    _selectedCurrency = "PLN";
                    _selectedCurrencyView = "z";
                    break;
            }
            RefreshView();
        }

        public void BuyItem(GalaxyCashShopItem galaxyCashShopItem)
        {
            // The request is sent first, then the waiting UI opens, so polling starts only after
            // the purchase has been requested.
            SetupServiceRequest(galaxyCashShopItem);
            OpenDialogWindow();
        }

        public GUIShowResult Show()
        {
            _view.Show();
            AnalyticsEvent.BI_AccessGalaxyCashShop();
            OnShowGalaxyShop();
            return GUIShowResult.Showed;
        }

        public bool Hide()
        {
            // A loading object means a purchase is being awaited: Hide cancels polling, removes
            // the object and returns false so the screen stays open; the next Hide closes the
            // view.
            if (_loadingIcon != null)
            {
                DisableRefresherAndCloseIcon();
                guiInputController.SetShortCutMode(ShortCutMode.OnlyGUINoSwitching);
                return false;
            }

            _view.Hide();
            return true;
        }

        public bool IsActive()
        {
            return _view.IsActive();
        }

        protected virtual void CreateLoadingIcon()
        {
            // Built by name through the factory; subclasses override this to show a different
            // object.
            _loadingIcon = gameObjectFactory.Build("AddGC_redirect");
        }

        protected virtual void ProcessOptionSelected()
        {
            _view.StartPurchase();
        }

        protected virtual void RefreshView()
        {
            // The answer arrives later through OnLoadSuccess or OnRequestFails; nothing is stored
            // here.
            var request = serviceFactory.Create<ILoadGalaxyCashEntryPointRequest>();
            request.SetAnswer(new ServiceAnswer<GalaxyCashEntryPointTable>(OnLoadSuccess, OnRequestFails));
            request.Execute();
        }

        protected void OnRequestFails(ServiceBehaviour behaviour)
        {
            // Shared failure path for loading and, in the subclass, purchase requests: any wait in
            // progress is cancelled before the error window shows.
            DisableRefresherAndCloseIcon();
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }

        protected void CloseIcon()
        {
            if (_loadingIcon != null)
            {
                UnityEngine.Object.Destroy(_loadingIcon);
                _loadingIcon = null;
                // Restores this screen's own shortcut mode after OnlyEsc was set during the wait.
                guiInputController.SetShortCutMode(ShortCutMode.OnlyGUINoSwitching);
            }
        }

        protected virtual void SetupServiceRequest(GalaxyCashShopItem galaxyCashShopItem)
        {
            // uint.Parse throws on a non-numeric or negative coinamount before any request is
            // sent.
            _amountBought = uint.Parse(galaxyCashShopItem.coinamount);
            var request = serviceFactory.Create<IBuyGalaxyCashRequest>();
            // The item is changed in place to carry the selected currency and a generated name
            // before it is injected into the request.
            galaxyCashShopItem.currency = _selectedCurrency;
            galaxyCashShopItem.itemname = "Buy " + galaxyCashShopItem.coinamount + " Robocraft Galaxy Cash";
            request.Inject(galaxyCashShopItem);
            request.Execute();
            // Marks the wallet with the expected amount before OpenDialogWindow starts polling.
            InitialiseBalanceRefresher(galaxyCashShopItem);
        }

        private void OnLoadSuccess(GalaxyCashEntryPointTable result)
        {
            _view.DisplayGalaxyCashEntryPoints(result, _selectedCurrencyView, _selectedCurrency);
        }

        private void OpenDialogWindow()
        {
            CreateLoadingIcon();
            _loadingIcon.SetActive(true);
            // One of the two callbacks ends the wait; both clear the listener and remove the
            // loading object.
            balanceRefresher.PollWalletForChanges(SuccesfullPaymentDetected, TimeOut);
            guiInputController.SetShortCutMode(ShortCutMode.OnlyEsc);
        }

        private void TimeOut()
        {
            DisableRefresherAndCloseIcon();
            ErrorWindow.ShowErrorWindow(new GenericErrorData("Payment timed out",
                                                             "Payment process timed out, transacton failed."));
        }

        private void SuccesfullPaymentDetected(uint amountBought)
        {
            _view.DisplaySuccess();
            AnalyticsEvent.BI_PurchaseVirtualCurrency(amountBought);
            // Runs after the success display and analytics; a mismatch throws, so
            // DisableRefresherAndCloseIcon is not reached in that case.
            if (amountBought != _amountBought)
            {
                throw new Exception("invalid amount of coins bought detected: " + amountBought + " instead of: " +
                                    _amountBought);
            }
            DisableRefresherAndCloseIcon();
        }

        private void DisableRefresherAndCloseIcon()
        {
            CloseIcon();
            balanceRefresher.ClearGCChangedListener();
        }

        private void InitialiseBalanceRefresher(GalaxyCashShopItem galaxyCashShopItem)
        {
            // Converts the same string that SetupServiceRequest already parsed.
            balanceRefresher.MarkCurrentWallet(System.Convert.ToUInt32(galaxyCashShopItem.coinamount));
        }
    }
}
