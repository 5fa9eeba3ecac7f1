/*
 * Detects when a hard-currency purchase arrives in the wallet. MarkCurrentWallet saves the current
 * balance and the amount being bought, and PollWalletForChanges stores the callbacks and arms up
 * to 40 refreshes. Tick then refreshes every 10 seconds until OnBalanceChange sees a balance above
 * the mark and reports the amount, or the retries run out and the timeout callback fires.
 * MarkCurrentWallet has to be called before PollWalletForChanges.
 */
using System;
using Svelto.IoC;
using UnityEngine;
using PlayerIOClient;
using Svelto.ServiceLayer;
using Framework.Tick;

namespace Mothership
{
    sealed class BalanceRefresher : IInitialize, ITickable
    {
        /// <summary>
        /// Latest hard-currency balance from the wallet listener; _markedHC is the copy taken by
        /// MarkCurrentWallet.
        /// </summary>
        uint _HC;
        uint _markedHC = 0;

        uint _retries = 0;
        float _untilNow = 0;

        uint _amountToBuy;

        Action<uint> _onGCChanged;
        Action _onTimeOut;

        [Inject]
        public IWallet wallet { private get; set; }
        [Inject]
        public IServiceRequestFactory serviceFactory { private get; set; }

        public void OnDependenciesInjected()
        {
            wallet.AddWalletChangedListener(OnBalanceChange);
        }
        
        public void MarkCurrentWallet(uint amountToBuy)
        {
            _markedHC = _HC;
            _amountToBuy = amountToBuy;
        }

        public void PollWalletForChanges(Action<uint> onGCChanged, Action OnTimeOut)
        {
            if(_markedHC == _HC)
            {
                // Polling is armed only while the balance still equals the mark; at 10 seconds per
                // refresh, 40 retries last about 400 seconds before the timeout.
                _retries = 40;
            }

            _onGCChanged = onGCChanged;
            _onTimeOut = OnTimeOut;
        }

        public void ClearGCChangedListener()
        {
            _onGCChanged = null;
        }

        private void OnBalanceChange(uint sc, uint hc)
        {
            _HC = hc;
            CheckIfPurchaseHappened();
        }

        void CheckIfPurchaseHappened()
        {
            // A balance at or below the mark, or no pending amount, means nothing has arrived;
            // e.g. a mark of 100, a new balance of 150 and an amount of 50 invoke the callback
            // with 50.
            if(_markedHC >= _HC || _amountToBuy == 0)
            {
                return;
            }

            _onGCChanged?.Invoke(_amountToBuy);
            // Zeroing the amount and retries stops Tick from refreshing again or firing the
            // timeout.
            _amountToBuy = 0;
            _retries = 0;
        }

        public void ForceBalanceRefresh(Action onSuccess)
        {
            wallet.RefreshBalance(onSuccess);
        }

        public void Tick(float deltaSec)
        {
            if(_retries != 0)
            {
                // _untilNow starts at 0, so the first refresh happens on the first tick after
                // polling is armed.
                if(_untilNow <= 0)
                {
                    _untilNow = 10;
                    wallet.RefreshBalance();
                    _retries--;
                }
                else
                    _untilNow -= deltaSec;

                return;
            }

            // Reached once no retries are left while the purchase is still unconfirmed.
            if(_amountToBuy != 0)
            {
                _amountToBuy = 0;
                _onTimeOut();
            }
        }
    }
}
