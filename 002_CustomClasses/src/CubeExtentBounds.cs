/// <summary>
/// Integer box bounds that start inverted (lower at int.MaxValue, upper at int.MinValue); the copy
/// constructor copies both corners.
/// </summary>
internal sealed class CubeExtentBounds
{
	public CubeExtentBounds()
	{
	}

	public CubeExtentBounds(CubeExtentBounds bounds)
	{
		this.lowerBound = bounds.lowerBound;
		this.upperBound = bounds.upperBound;
	}

	public Int3 lowerBound = Int3.one * int.MaxValue;

	public Int3 upperBound = Int3.one * int.MinValue;
}
