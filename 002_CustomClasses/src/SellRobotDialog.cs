using System;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// The sell robot confirmation dialog: shows what the sale earns and reports the confirm click.
/// It registers itself with the sell robot presenter.
/// </summary>
public sealed class SellRobotDialog : MonoBehaviour
{
    public UILabel saleEarningLabel;

    [Inject(true)]
    internal SellRobotPresenter presenter { private get; set; }

    internal event Action sellSelectedGarageSlotRobot = delegate { };

    void Start()
    {
        presenter.RegisterSellRobotDialog(this);
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (presenter != null)
            presenter.UnregisterSellRobotDialog(this);
    }

    internal void SetSaleEarning(uint earning)
    {
        saleEarningLabel.text = earning.ToString();
    }

    public void OnConfirmClicked()
    {
        sellSelectedGarageSlotRobot();
    }

    public void OnCancelClicked()
    {
        gameObject.SetActive(false);
    }
}
