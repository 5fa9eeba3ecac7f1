/*
 * Runs the purchase screen for currency bundles. After injection the view registers with the
 * presenter, which fills labels through DisplayGalaxyCashEntryPoints. Listen handles chain
 * messages: an int selects a bundle, a currency value is forwarded to the presenter, and a button
 * type either buys the selected bundle or cancels. Each purchase item takes the quantity and the
 * price text at _selectedBundle.
 */
using System;
using System.Collections.Generic;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

public sealed class GalaxyCashATMView : MonoBehaviour, IChainListener, IInitialize, IGalaxyCashATMView
{
	[Inject(true)] internal IGalaxyCashPresenter galaxyPresenter { private get; set; }
	[Inject(true)] internal IGameObjectFactory gameObjectFactory { private get; set; }

	public GalaxyCashLabel[] labels;
	public GameObject paymentPanel;
	public GalaxyCashLabel selection;
	public UIToggleButtonGroup buttonGroup;

	/// <summary>
	/// Filled in the same order as labels, so one bundle index addresses both.
	/// </summary>
	private List<string>       _gcQuantity = new List<string>();
	private int                _selectedBundle;
	private RealMoneyCurrency  _selectedCurrency;
	private bool               _isActive;
	private GameObject         _paymentSuccessful;

	public void OnDependenciesInjected()
	{
		galaxyPresenter.SetView(this);
	}

	public void DisplaySuccess()
	{
		// The success object is built once on first use and reused after that.
		if (_paymentSuccessful == null)
			_paymentSuccessful = gameObjectFactory.Build("AddGC_Success");

		_paymentSuccessful.SetActive(true);
	}

	public void Listen<T>(T message)
	{
		// A boxed enum does not match "is Int32", so currency and button messages fall through to
		// their own checks.
		if (message is Int32)
		{
			_selectedBundle = Convert.ToInt32(message);
			galaxyPresenter.OptionSelected();
            return;
		}

		if (message is RealMoneyCurrency)
		{
			_selectedCurrency = (RealMoneyCurrency) Convert.ToInt32(message);
			galaxyPresenter.SetCurrency(_selectedCurrency);
            return;
        }

        if (message is ButtonType)
        {
            ButtonType button = (ButtonType)Convert.ToInt32(message);
            if (button == ButtonType.BuyGCPayPal)
            {
                // The item id pads the index with "000"; bundle 3 gives "0003".
                galaxyPresenter.BuyItem(new GalaxyCashShopItem(GalaxyCashShopItem.PaymentSystem.PayPal, _gcQuantity[_selectedBundle], labels[_selectedBundle].price.text, "000" + _selectedBundle.ToString()));
            }
            if (button == ButtonType.BuyGCSuperRewards)
            {
                galaxyPresenter.BuyItem(new GalaxyCashShopItem(GalaxyCashShopItem.PaymentSystem.SuperRewards, _gcQuantity[_selectedBundle], labels[_selectedBundle].price.text, "000" + _selectedBundle.ToString()));
            }
            if (button == ButtonType.Cancel)
            {
                // Cancel re-enables the button group and hides the payment panel.
                buttonGroup.OnEnable();
                paymentPanel.SetActive(false);
            }
        }
    }

    public void DisplayGalaxyCashEntryPoints(GalaxyCashEntryPointTable table, string currencyView, string currency)
	{
		int index = 0;
		foreach (KeyValuePair<string, Dictionary<string, string>> kvp in table.table)
		{
			// Entries beyond labels.Length are skipped. Keys are quantities parsed as integers, so
			// "12000" displays as 12,000 with the culture's separator.
			if (index < labels.Length)
			{
				labels[index].currencyType.text = currencyView;
				labels[index].quantity.text		= string.Format("{0:N0}", Int32.Parse(kvp.Key)) + " GALAXY CASH";
				_gcQuantity.Add(kvp.Key);
				// The Dictionary indexer throws if this bundle has no price for the given
				// currency.
				labels[index].price.text		= kvp.Value[currency];
				index++;
			}
		}
	}

	private void DisplaySelectionPanel()
	{
		// Copies the selected bundle's three texts into the selection panel before showing it.
		GalaxyCashLabel label	= labels[_selectedBundle];
		selection.quantity.text	= label.quantity.text;
		selection.price.text	= label.price.text;
		selection.currencyType.text	= label.currencyType.text;
		paymentPanel.SetActive(true);
	}

	public void StartPurchaseOnSteam()
	{
		ProcessSteamPayment();
	}

	public void StartPurchase()
	{
		DisplaySelectionPanel();
	}

	public void ProcessSteamPayment()
	{
		galaxyPresenter.BuyItem(new GalaxyCashShopItem(GalaxyCashShopItem.PaymentSystem.Steam, _gcQuantity[_selectedBundle], labels[_selectedBundle].price.text, "000"+_selectedBundle.ToString()));
	}

	public void Show()
	{
		_isActive = true;
        // Showing re-enables the buttons and starts with the payment panel hidden.
        buttonGroup.OnEnable();
		gameObject.SetActive(true);
		paymentPanel.SetActive(false);
	}

	public void Hide()
	{
		_isActive = false;
		gameObject.SetActive(false);
	}

	public bool IsActive()
	{
		return _isActive;
	}
}
