/// <summary>
/// Data holder that pairs a cube type, a currency and a quantity to add. The parameterless
/// constructor leaves all three at their default values.
/// </summary>
public sealed class AddCartButtonData
{
	public CubeTypeID	cubeType;
	public CurrencyType currencyType;
	public int			numberToAdd;
	
	public AddCartButtonData() {}
	
	public AddCartButtonData(CubeTypeID cubeType, CurrencyType currencyType, int numberToAdd)
	{
		this.cubeType		= cubeType;
		this.currencyType	= currencyType;
		this.numberToAdd	= numberToAdd;
	}
}
