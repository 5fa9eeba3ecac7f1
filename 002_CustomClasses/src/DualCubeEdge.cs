/// <summary>
/// Counts the edges shared by two cubes, found while building the garage robot; reset when the
/// garage scene starts.
/// </summary>
internal static class DualCubeEdge
{
	public static int Counter;
}
