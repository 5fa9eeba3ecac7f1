/// <summary>
/// Holds two unsigned counts of cubes bought, split by SC and HC.
/// </summary>
internal sealed class DepotCartItem
{
	public uint cubesBoughtWithSC;
	public uint cubesBoughtWithHC;
}
