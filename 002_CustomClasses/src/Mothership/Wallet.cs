/*
 * Keeps the user's soft and hard currency balance in memory and calls every registered listener
 * with both values whenever it changes. After injection it creates an empty balance and requests
 * the stored one through the injected service factory. A successful load replaces the balance
 * through the array overload of SetBalance, and a failure shows the standard error window.
 */
using System;
using Svelto.IoC;
using Svelto.ServiceLayer;

namespace Mothership
{
    internal sealed class Wallet : IInitialize, IWallet
    {
        [Inject]
        public IServiceRequestFactory serviceFactory { private get; set; }  // Injected

        Balance               _usersBalance;
        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check even when no
        /// listener is registered.
        /// </summary>
        event Action<uint, uint>    OnWalletChange = (a, b) =>{};

        public void OnDependenciesInjected()
        {
            _usersBalance = new Balance();
            RefreshBalance();
        }

        public void AddWalletChangedListener(Action<uint, uint> updateWalletBalance)
        {
            OnWalletChange += updateWalletBalance;

            // A new listener is called at once with the current balance, not only on later
            // changes.
            updateWalletBalance(_usersBalance.softCurrency, _usersBalance.hardCurrency);
        }

        public void RemoveWalletChangedListener(Action<uint, uint> walletFunction)
        {
            OnWalletChange -= walletFunction;
        }

        public void AddBalance(Balance balance)
        {
            _usersBalance.softCurrency += balance.softCurrency;
            _usersBalance.hardCurrency += balance.hardCurrency;

            Refresh();
        }

        public void SetBalance(Balance balance)
        {
            SetBalance(new [] {balance.softCurrency, balance.hardCurrency});
        }

        public void SetRPBalance(uint balanceRP)
        {
            // The RP value goes into the soft-currency slot while hard currency is kept.
            SetBalance(new[] { balanceRP, _usersBalance.hardCurrency });
        }

        void Refresh()
        {
            OnWalletChange(_usersBalance.softCurrency, _usersBalance.hardCurrency);
        }

        /// <summary>
        /// Index 0 is soft and index 1 is hard currency; an array shorter than two throws.
        /// </summary>
        void SetBalance(params uint[] balanceModel)
        {
            _usersBalance.softCurrency = balanceModel[0];
            _usersBalance.hardCurrency = balanceModel[1];
            OnWalletChange(_usersBalance.softCurrency, _usersBalance.hardCurrency);
        }

        public void RefreshBalance()
        {
            var request = serviceFactory.Create<ILoadWalletRequest, bool>(true)
                .SetAnswer(new ServiceAnswer<uint[]>(SetBalance, OnLoadFailed));

            request.Execute();
        }

        public void RefreshBalance(Action onSuccess)
        {
            var request = serviceFactory.Create<ILoadWalletRequest, bool>(true)
                .SetAnswer(new ServiceAnswer<uint[]>(data =>
                {
                    // onSuccess runs before the balance is set, so it still sees the old balance.
                    onSuccess();
                    SetBalance(data);
                }, OnLoadFailed));

            request.Execute();
        }

        void OnLoadFailed(ServiceBehaviour behaviour)
        {
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }
    }
}
