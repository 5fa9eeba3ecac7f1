// Stands in for the game's analytics-service wrapper: no analytics service is reachable, so every call is dropped.
internal static class GameAnalyticsHelper
{
	public static void SetCurrentBuild(string build)
	{
	}

	public static void TrackEvent(string eventName, params object[] values)
	{
	}

	public static void TrackLogIn(string username)
	{
	}

	public static void TrackSignUp(string username)
	{
	}

	public static void TrackLevelUp(int level)
	{
	}

	public static void TrackCubePurchase(string cubeName, uint amount, string currency)
	{
	}

	public static void TrackVirtualCurrencyPurchase(uint coins, float revenueInDollars)
	{
	}

	public static void TrackVirtualGoodsHCPurchaseQuantity(string itemName, uint quantity)
	{
	}

	public static void TrackVirtualGoodsHCPurchaseCost(string itemName, uint cost)
	{
	}

	public static void TrackSerialKeyApplication(string promoId, float value)
	{
	}
}
