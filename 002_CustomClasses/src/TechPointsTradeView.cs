/*
 * Shows the pending uber points, cost and exchanged totals of a tech point trade. It turns its
 * confirm and cancel buttons and its own disabling into saveTransaction, cancelTransaction and
 * close events for TechPointsTradePresenter. Its handlers subscribe to the presenter's events
 * before registering, because registration broadcasts current values immediately.
 */
using System;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

public class TechPointsTradeView : MonoBehaviour, IChainListener, IInitialize
{
    public UILabel uberTechPointsItem;
    public UILabel transactionGcItem;
    public UILabel transactionExchangedTPsItem;
    public UIButton startTransactionButton;

    public event Action cancelTransaction = delegate { };
    public event Action saveTransaction = delegate { };
    public event Action close = delegate { };

    [Inject(true)]
    internal TechPointsTradePresenter techPointTradePresenter { private get; set; }

    public void Listen<T>(T message)
    {
        if (message is ButtonType)
        {
            int button = Convert.ToInt32(message);

            // The message is compared as an int, and only the confirm and cancel exchange buttons
            // are acted on.
            switch (button)
            {
                case (int)ButtonType.TechPointExchangeConfirm:
                    OnConfirmTransactionPressed();
                    break;
                case (int)ButtonType.TechPointExchangeCancel:
                    OnCancelTransactionPressed();
                    break;
            }
        }
    }

    public void OnDependenciesInjected()
    {
        techPointTradePresenter.resetTp += HandleResetTechPoints;
        techPointTradePresenter.updateTp += HandleUpdateTechPoints;
        techPointTradePresenter.updateUber += HandleUpdateUberTechPoints;
        techPointTradePresenter.updateTransactionGc += HandleUpdateTransactionGC;
        techPointTradePresenter.updateTransactionExchangedTPs += HandleUpdateTRansactionExchangeTPs;
        techPointTradePresenter.RegisterTechPointTradeView(this);
    }

    private void OnDestroy()
    {
        techPointTradePresenter.resetTp -= HandleResetTechPoints;
        techPointTradePresenter.updateTp -= HandleUpdateTechPoints;
        techPointTradePresenter.updateUber -= HandleUpdateUberTechPoints;
        techPointTradePresenter.updateTransactionGc -= HandleUpdateTransactionGC;
        techPointTradePresenter.updateTransactionExchangedTPs -= HandleUpdateTRansactionExchangeTPs;
        techPointTradePresenter.UnregisterTechPointTradeView(this);
    }

    private void OnDisable()
    {
        // Any disabling of this component raises close, so the presenter hides its dialogs and
        // restores the hint popup.
        close();
    }

    private void HandleUpdateTechPoints(uint tier, uint tp)
    {
        // Any tier update enables the start button and any tier reset disables it, so the button
        // tracks whether an exchange has happened since the last reset broadcast.
        startTransactionButton.isEnabled = true;
    }

    private void HandleResetTechPoints(uint tier, uint tp)
    {
        startTransactionButton.isEnabled = false;
    }

    private void HandleUpdateTRansactionExchangeTPs(uint newValue)
    {
        transactionExchangedTPsItem.text = newValue.ToString();
    }

    private void HandleUpdateTransactionGC(uint gc)
    {
        transactionGcItem.text = gc.ToString();
    }

    private void HandleUpdateUberTechPoints(uint newUberTpValue)
    {
        uberTechPointsItem.text = newUberTpValue.ToString();
    }

    private void OnConfirmTransactionPressed()
    {
        saveTransaction();
    }

    private void OnCancelTransactionPressed()
    {
        cancelTransaction();
    }
}
