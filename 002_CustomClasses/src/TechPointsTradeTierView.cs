/*
 * Shows one tier's tech point count on the trade screen and forwards its exchange button to
 * TechPointsTradePresenter, which answers with updateTp or resetTp for that tier.
 */
using System;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

public class TechPointsTradeTierView : MonoBehaviour, IChainListener, IInitialize
{
    public UILabel techPointsLabel;
    public Color modifiedFieldColor = Color.red;
    public int tierValue;

    public event Action<uint> exchangeTechPointsItemPressed = delegate { };

    private Color _resetFieldColor = Color.white;

    [Inject(true)]
    internal TechPointsTradePresenter techPointsTradePresenter { private get; set; }

    public void OnDependenciesInjected()
    {
        // Captures the label's starting color before subscribing. It subscribes before registering
        // because registration raises resetTp at once, and that reset restores this color.
        Initialize();
        techPointsTradePresenter.updateTp += HandleUpdateTp;
        techPointsTradePresenter.resetTp += HandleResetTp;
        techPointsTradePresenter.RegisterTechPointTierTradeItem(this);
    }

    public void Listen<T>(T message)
    {
        if (message is ButtonType)
        {
            // Only the TechPointExchange button is handled; other button signals are ignored.
            ButtonType buttonType = (ButtonType)Convert.ToInt32(message);

            switch (buttonType)
            {
                case ButtonType.TechPointExchange:
                    OnExchangeTechPointsItemPressed();
                    break;
            }
        }
    }

    private void OnDestroy()
    {
        techPointsTradePresenter.updateTp -= HandleUpdateTp;
        techPointsTradePresenter.resetTp -= HandleResetTp;
        techPointsTradePresenter.UnregisterTechPointTierTradeItem(this);
    }

    public uint GetTier()
    {
        return (uint)tierValue;
    }

    private void Initialize()
    {
        _resetFieldColor = techPointsLabel.color;
    }

    private void UpdateTechPoints(uint tp)
    {
        techPointsLabel.text = TextFormattingUtility.ToStringWithSpacing(tp);
    }

    private void OnExchangeTechPointsItemPressed()
    {
        exchangeTechPointsItemPressed(GetTier());
    }

    private void HandleResetTp(uint tier, uint tp)
    {
        // Events for other tiers are ignored. A reset restores the original label color, while an
        // update paints the label modifiedFieldColor to mark a pending change.
        if (tier == GetTier())
        {
            UpdateTechPoints(tp);
            techPointsLabel.color = _resetFieldColor;
        }
    }

    private void HandleUpdateTp(uint tier, uint tp)
    {
        if (tier == GetTier())
        {
            UpdateTechPoints(tp);
            techPointsLabel.color = modifiedFieldColor;
        }
    }
}
