/*
 * Runs the tech point trade screen, where points from each tier are exchanged for uber points at a
 * cost, and the dialog for unlocking tech tree nodes. Injected TechPointBalance and IWallet supply
 * a copied per-tier working balance and the wallet amount. Exchange presses from tier views lower
 * that copy, grow the pending uber, cost and exchanged totals, and record per-tier deltas in
 * _tpTransactionData. Saving sends those deltas to TechPointBalance, while cancel or a new stored
 * balance rebuilds the copy and broadcasts resetTp and zeroed totals. Views must subscribe to the
 * events before registering, because registration broadcasts current values at once.
 */
using System;
using System.Collections.Generic;
using Mothership;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using Framework.ES;

internal sealed class TechPointsTradePresenter : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction, IComponent,
    IInitialize, IHandleEditingInput, IInputComponent
{
    /// <summary>
    /// Each event starts with an empty delegate, so raising it with no subscribers does nothing
    /// instead of throwing.
    /// </summary>
    public event Action<uint, uint> updateTp = delegate { };
    public event Action<uint, uint> resetTp = delegate { };
    public event Action<uint> updateUber = delegate { };
    public event Action<uint> updateTransactionGc = delegate { };
    public event Action<uint> updateTransactionExchangedTPs = delegate { };

    /// <summary>
    /// Key under which uber points sit in the per-tier balance dictionary, and the tier value
    /// passed to the unlock handler when paying with uber points.
    /// </summary>
    const uint UBER_TIER_KEY = 0;
    const uint TP_TO_UBER_CONVERSION_RATE = 1;
    /// <summary>
    /// Step sizes for one exchange press: one point normally, ten while the multiplier input is
    /// held.
    /// </summary>
    const uint DELTA_TP = 1;
    const uint MULTI_DELTA_TP = 10;

    /// <summary>
    /// Per-tier working balance. It is replaced, not edited, whenever a stored balance arrives;
    /// empty until then, so views that register first show no points.
    /// </summary>
    private Dictionary<uint, uint> _temporaryTpBalance = new Dictionary<uint, uint>();

    private UnlockTechTreeNodeDialog _unlockTechTreeNodeDialog;
    private UITechTreeHintPopup _uITechTreeHintPopup;
    private InsufficientFundsDialog _insufficientFundsDialog;

    private uint _temporaryUberPoints;
    private uint _transactionGc;
    private uint _transactionExchangedTPs;
    /// <summary>
    /// Set only by HandleOnWalletChange, so it stays zero until the wallet first reports a change,
    /// and until then any save with a nonzero cost is refused.
    /// </summary>
    private uint _walletGc;
    /// <summary>
    /// Pending unlock request, kept between OnUnlockRequestClicked and the dialog's confirm
    /// buttons; it is replaced with an empty value after each confirm.
    /// </summary>
    private UnlockNodeRequestData _unlockNodeRequestData;
    private uint _techPointsUpgradeGCCost;
    private bool _tpTradeMultiplier;
    /// <summary>
    /// Maps each tier to the total points exchanged from it in the current transaction; this map is
    /// what HandleSaveTransaction sends.
    /// </summary>
    private readonly Dictionary<uint, uint> _tpTransactionData = new Dictionary<uint, uint>();

    [Inject(true)]
    public TechPointBalance techPointBalance { private get; set; }

    [Inject(true)]
    public IWallet wallet { private get; set; }

    [Inject(true)]
    public IRobotTier robotTier { private get; set; }

    public void OnFrameworkDestroyed()
    {
        // Undoes the subscriptions made in OnDependenciesInjected, so the injected services no
        // longer call back into this presenter.
        techPointBalance.techPointsBalanceUpdated -= HandleTechPointsBalanceUpdate;
        wallet.RemoveWalletChangedListener(HandleOnWalletChange);

        _unlockTechTreeNodeDialog = null;
        _uITechTreeHintPopup = null;
    }

    public void OnDependenciesInjected()
    {
        Dictionary<uint, uint> techPointsBalance;
        // Seeds the working balance from any balance already stored before subscribing; later
        // changes arrive through HandleTechPointsBalanceUpdate.
        if (techPointBalance.TryGetTechPointBalance(out techPointsBalance))
            UpdateTechPoints(techPointsBalance);

        techPointBalance.techPointsBalanceUpdated += HandleTechPointsBalanceUpdate;

        wallet.AddWalletChangedListener(HandleOnWalletChange);
    }

    public void HandleEditingInput(InputEditingData data)
    {
        // Any nonzero multiplier axis value switches exchange presses to MULTI_DELTA_TP steps
        // until the axis returns to zero.
        _tpTradeMultiplier = !(data[EditingInputAxis.MULTIPLIER] == 0);
    }

    public void CancelUnlockRequest()
    {
        UnlockTreeNodeDialogHide();
    }

    public void UnlockWithUberTpClicked()
    {
        // Relies on a pending request set by OnUnlockRequestClicked; paying with uber points
        // passes UBER_TIER_KEY, and the request is then cleared.
        _unlockNodeRequestData.unlockConfirmHandler(UBER_TIER_KEY);
        _unlockNodeRequestData = new UnlockNodeRequestData();

        UnlockTreeNodeDialogHide();
    }

    public void UnlockWithTierTpClicked()
    {
        // Pays with the node's own tier, read from the stored request.
        _unlockNodeRequestData.unlockConfirmHandler(_unlockNodeRequestData.tier);
        _unlockNodeRequestData = new UnlockNodeRequestData();

        UnlockTreeNodeDialogHide();
    }

    public void RequestUnlockClicked(TechTreeCubeButton cubeButton, TechTreeNode node, bool isShiftClick, Action<uint> unlockNodeHandler)
    {
        OnUnlockRequestClicked(cubeButton, node, isShiftClick, unlockNodeHandler);
    }

    public void UnregisterInsufficientFundsDialog(InsufficientFundsDialog insufficientFundsDialog)
    {
        if (_insufficientFundsDialog != null)
        {
            _insufficientFundsDialog.insufficientFundsHide -= HandleinsufficientFundsHidden;
        }
        _insufficientFundsDialog = null;
    }

    public void RegisterInsufficientFundsDialog(InsufficientFundsDialog insufficientFundsDialog)
    {
        _insufficientFundsDialog = insufficientFundsDialog;
        _insufficientFundsDialog.insufficientFundsHide += HandleinsufficientFundsHidden;
    }

    public void SetUiTechTreeHintPopup(UITechTreeHintPopup uITechTreeHintPopup)
    {
        _uITechTreeHintPopup = uITechTreeHintPopup;
    }

    public void SetUnlockNodeDialog(UnlockTechTreeNodeDialog unlockTechTreeNodeDialog)
    {
        _unlockTechTreeNodeDialog = unlockTechTreeNodeDialog;
    }

    public void UnregisterTechPointTierTradeItem(TechPointsTradeTierView techPointsTradeItemView)
    {
        techPointsTradeItemView.exchangeTechPointsItemPressed -= HandleExchangeTechPointsPressed;
    }

    public void RegisterTechPointTierTradeItem(TechPointsTradeTierView techPointsTradeItemView)
    {
        techPointsTradeItemView.exchangeTechPointsItemPressed += HandleExchangeTechPointsPressed;

        uint tp;
        // TryGetValue leaves tp at zero for a tier missing from the working balance, so that view
        // is reset to show 0.
        _temporaryTpBalance.TryGetValue(techPointsTradeItemView.GetTier(), out tp);
        OnResetTp(techPointsTradeItemView.GetTier(), tp);
    }

    public void UnregisterTechPointTradeView(TechPointsTradeView techPointsTradeView)
    {
        techPointsTradeView.cancelTransaction -= HandleCancelTransaction;
        techPointsTradeView.saveTransaction -= HandleSaveTransaction;
        techPointsTradeView.close -= HandleClose;
    }

    public void RegisterTechPointTradeView(TechPointsTradeView techPointsTradeView)
    {
        techPointsTradeView.cancelTransaction += HandleCancelTransaction;
        techPointsTradeView.saveTransaction += HandleSaveTransaction;
        techPointsTradeView.close += HandleClose;

        // Broadcasts the current working balance and zeroed totals so the new view starts in sync;
        // the working balance itself is not reloaded here.
        OnResetTemporaryBalance();
    }

    private uint ComputeTpUpgradeCost(uint tier, uint deltaTp)
    {
        // The cost is per exchanged point and ignores the tier: with the multiplier held, deltaTp
        // is 10, so a per-point cost of 5 from GetUberTpGCCost gives 50.
        return deltaTp * techPointBalance.GetUberTpGCCost();
    }

    private uint ComputeUberTechPointExchange(uint tier, uint deltaTp)
    {
        // Tier points convert to uber points one to one.
        return deltaTp;
    }

    private void UnlockTreeNodeDialogHide()
    {
        // Hiding the unlock dialog also brings back the hint popup that OnUnlockRequestClicked
        // turned off.
        _unlockTechTreeNodeDialog.Hide();
        _uITechTreeHintPopup.gameObject.SetActive(true);
    }

    private void HandleSaveTransaction()
    {
        // Refuses the save when the pending cost exceeds the wallet amount; an equal amount is
        // allowed.
        if (_walletGc < _transactionGc)
        {
            OnInsufficientFunds();
            return;
        }

        uint tp;

        // Folds the pending uber points into the working balance under UBER_TIER_KEY; when that
        // key is absent, it is added with zero.
        if (_temporaryTpBalance.TryGetValue(UBER_TIER_KEY, out tp))
        {
            tp += _temporaryUberPoints;
            _temporaryTpBalance[UBER_TIER_KEY] = tp;
        }
        else
        {
            _temporaryTpBalance[UBER_TIER_KEY] = 0;
        }

        // Only the per-tier deltas are sent. The pending totals and deltas stay as they are until
        // HandleTechPointsBalanceUpdate or HandleCancelTransaction resets them.
        techPointBalance.SaveExchangeTierTechPointsRequest(_tpTransactionData);
    }

    private void HandleClose()
    {
        // Uses the unlock dialog, hint popup and insufficient-funds dialog without null checks, so
        // all three must have been supplied.
        UnlockTreeNodeDialogHide();
        _insufficientFundsDialog.gameObject.SetActive(false);
        _uITechTreeHintPopup.gameObject.SetActive(true);

    }

    private void HandleinsufficientFundsHidden()
    {
        _insufficientFundsDialog.gameObject.SetActive(false);
        _uITechTreeHintPopup.gameObject.SetActive(true);
    }

    private void HandleCancelTransaction()
    {
        // Drops the recorded deltas and re-copies the stored balance, which undoes every decrement
        // from exchange presses before the reset broadcast.
        _tpTransactionData.Clear();
        Dictionary<uint, uint> techPointsBalance;
        if (techPointBalance.TryGetTechPointBalance(out techPointsBalance))
            UpdateTechPoints(techPointsBalance);

        OnResetTemporaryBalance();
    }

    private void HandleTechPointsBalanceUpdate(Dictionary<uint, uint> newTechPointsBalance)
    {
        // The copy is rebuilt before the reset broadcast, so views show the new stored values and
        // the pending transaction is discarded.
        UpdateTechPoints(newTechPointsBalance);
        OnResetTemporaryBalance();
    }

    private void HandleExchangeTechPointsPressed(uint tier)
    {
        uint tp;

        // Presses for a tier missing from the working balance are ignored.
        if (_temporaryTpBalance.TryGetValue(tier, out tp))
        {
            uint deltaTp = DELTA_TP;

            if (_tpTradeMultiplier)
            {
                deltaTp = MULTI_DELTA_TP;
            }

            var tempTp = _temporaryTpBalance[tier];

            // There is no partial exchange: with 7 points left and the multiplier held, nothing
            // changes. With 25 points and the multiplier held, the tier drops to 15, and the uber
            // and exchanged totals rise by 10. The cost rises by 10 times the per-point cost, and
            // the tier's entry in _tpTransactionData grows by 10.
            if(tempTp >= deltaTp)
            {
                tempTp -= deltaTp;
                _temporaryTpBalance[tier] = tempTp;
                OnUpdateTp(tier, tempTp, deltaTp);
                _temporaryUberPoints += ComputeUberTechPointExchange(tier, deltaTp);
                OnUpdateUber();
                _transactionGc += ComputeTpUpgradeCost(tier, deltaTp);
                OnUpdateTransactionGC();
                _transactionExchangedTPs += deltaTp;
                OnUpdateTransactionExchangedTPs();
            }
        }
    }

    private void HandleOnWalletChange(uint newSC, uint newHC)
    {
        // Only the second amount from the wallet is kept; it is the value the save check compares
        // against.
        _walletGc = newHC;
    }

    private void OnUnlockRequestClicked(TechTreeCubeButton cubeButton, TechTreeNode node, bool isShiftClick, Action<uint> unlockConfirmHandler)
    {
        // Both checks read the stored balance from TechPointBalance, not the working copy being
        // edited in the trade screen.
        bool isAbleToUseUber = techPointBalance.GetUberTechPoints() >= node.tpCost;
        bool isAbletoUseTier = techPointBalance.GetTechPoints(node.techPointsTier) >= node.tpCost;

        // && binds tighter than ||, so a free node, or a shift-click when the tier has enough
        // points, unlocks at once with the node's tier and skips the dialog.
        if(node.tpCost == 0 || isShiftClick && isAbletoUseTier)
        {
            unlockConfirmHandler(node.techPointsTier);
            return;
        }

        _unlockNodeRequestData = new UnlockNodeRequestData();
        _unlockNodeRequestData.unlockConfirmHandler = unlockConfirmHandler;
        _unlockNodeRequestData.tier = node.techPointsTier;

        string cubeSprite = cubeButton.cubeSpriteName;
        string tierStr = RobotTier.GetRobotTierStringShort(node.techPointsTier);
        uint cost = node.tpCost;
        string cubeName = cubeButton.cubeName;

        // The dialog variant depends on which balances can cover the cost; when neither can, only
        // cancel is offered.
        if (isAbleToUseUber && isAbletoUseTier)
        {
            _unlockTechTreeNodeDialog.DisplayAllOptions(cubeSprite, tierStr, cost, cubeName, cubeButton.uiAtlas);
        }
        else if (isAbleToUseUber && !isAbletoUseTier)
        {
            _unlockTechTreeNodeDialog.DisplayUberPointsOptionOnly(cubeSprite, tierStr, cost, cubeName, cubeButton.uiAtlas);
        }
        else if (!isAbleToUseUber && isAbletoUseTier)
        {
            _unlockTechTreeNodeDialog.DisplayTierPointsOptionOnly(cubeSprite, tierStr, cost, cubeName, cubeButton.uiAtlas);
        }
        else
        {
            _unlockTechTreeNodeDialog.DisplayCancelOptionOnly(cubeSprite, tierStr, cost, cubeName, cubeButton.uiAtlas);
        }

        // The hint popup stays hidden until the dialog is closed through UnlockTreeNodeDialogHide
        // or HandleClose.
        _uITechTreeHintPopup.gameObject.SetActive(false);
    }

    private void OnInsufficientFunds()
    {
        _uITechTreeHintPopup.gameObject.SetActive(false);
        _insufficientFundsDialog.gameObject.SetActive(true);
    }

    private void OnResetTemporaryBalance()
    {
        // Raises resetTp for each tier with its current working value. Then it zeroes the uber,
        // cost and exchanged totals, raises their update events with zero, and clears the deltas.
        var enumerator = _temporaryTpBalance.GetEnumerator();

        while (enumerator.MoveNext())
        {
            OnResetTp(enumerator.Current.Key, enumerator.Current.Value);
        }

        OnResetUber();
        OnResetTransactionGC();
        OnResetTransactionExchangedTPs();
        _tpTransactionData.Clear();
    }

    private void OnUpdateTransactionExchangedTPs()
    {
        updateTransactionExchangedTPs(_transactionExchangedTPs);
    }

    private void OnUpdateTransactionGC()
    {
        updateTransactionGc(_transactionGc);
    }

    private void OnUpdateUber()
    {
        updateUber(_temporaryUberPoints);
    }

    private void OnUpdateTp(uint tier, uint value, uint delta)
    {
        // Notifies views first, then adds the delta to the tier's total: two plain presses and one
        // multiplied press on tier 2 leave 12 in _tpTransactionData for tier 2.
        updateTp(tier, value);

        uint tp;

        if (_tpTransactionData.TryGetValue(tier, out tp))
        {
            _tpTransactionData[tier] = tp + delta;
        }
        else
        {
            _tpTransactionData.Add(tier, delta);
        }
    }

    private void OnResetTp(uint tier, uint tp)
    {
        resetTp(tier, tp);
    }

    private void OnResetTransactionExchangedTPs()
    {
        _transactionExchangedTPs = 0;
        OnUpdateTransactionExchangedTPs();
    }

    private void OnResetTransactionGC()
    {
        _transactionGc = 0;
        OnUpdateTransactionGC();
    }

    private void OnResetUber()
    {
        _temporaryUberPoints = 0;
        OnUpdateUber();
    }

    private void UpdateTechPoints(Dictionary<uint, uint> techPointsBalance)
    {
        // Builds a new dictionary rather than keeping the argument, so exchange presses change
        // only this copy and never the dictionary handed in.
        _temporaryTpBalance = new Dictionary<uint, uint>();

        foreach (KeyValuePair<uint, uint> entry in techPointsBalance)
        {
            _temporaryTpBalance.Add(entry.Key, entry.Value);
        }
    }

    public void OnFrameworkInitialized()
    {
        TestPlane.Start();
    }
}
