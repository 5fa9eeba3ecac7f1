/// <summary>
/// Debug hook the tech points trade screen calls when its scene starts; this build has no test
/// plane to set up.
/// </summary>
internal static class TestPlane
{
	public static void Start()
	{
	}
}
