/// <summary>
/// Plain data holder carrying one public float field, no behaviour.
/// </summary>
internal class IncomeScalesSellDataResponse
{
	public float depotSellScale;
}
