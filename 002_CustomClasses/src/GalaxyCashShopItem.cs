using Steamworks;

/// <summary>
/// One Galaxy Cash bundle the player chose to buy: how much, for what price, through which
/// payment system. The presenter fills in the currency and item name before the purchase.
/// </summary>
internal sealed class GalaxyCashShopItem
{
	public enum PaymentSystem
	{
		PayPal,
		SuperRewards,
		Steam,
	}

	public readonly PaymentSystem paymentSystem;
	public readonly PaymentMethodCode paymentMethod;
	public readonly string coinamount;
	public readonly string price;
	public readonly string itemID;
	public string currency;
	public string itemname;
	/// <summary>
	/// The buyer's Steam account, for Steam purchases; unset otherwise.
	/// </summary>
	public CSteamID steamID;

	public GalaxyCashShopItem(PaymentSystem paymentSystem, string coinamount, string price, string itemID)
	{
		this.paymentSystem = paymentSystem;
		paymentMethod = paymentSystem == PaymentSystem.PayPal ? PaymentMethodCode.PAYPAL : PaymentMethodCode.SUPERREWARDS;
		this.coinamount = coinamount;
		this.price = price;
		this.itemID = itemID;
	}
}
